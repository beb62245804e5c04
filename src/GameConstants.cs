/// <summary>
/// Layer names used by the click actions.
/// </summary>
public static class GameConstants
{
    public const string WalkableLayer = "Walkable";
    public const string PathJoinLayer = "PathJoin";
    public const string PathHandleLayer = "PathHandle";
    public const string PlayerLayer = "Player";
    public const string Buildable = "Buildable";
}
