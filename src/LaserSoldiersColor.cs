/// <summary>
/// Level files store the number, so the order must not change.
/// </summary>
public enum LaserSoldiersColor
{
    White,
    Orange,
    Green,
    Yellow,
    Blue,
    Pink
}
