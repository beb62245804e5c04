/// <summary>
/// Level files store the number, so the order must not change.
/// </summary>
public enum PickupType
{
    grenade,
    knife,
    riffle,
    gun
}
