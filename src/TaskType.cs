/// <summary>
/// The kind of each queued Task, returned by its type method.
/// </summary>
public enum TaskType
{
    walk,
    watch,
    crouch,
    stand,
    stop
}
