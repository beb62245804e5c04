/// <summary>
/// One order in a Humain's queue. Only the front task is updated each frame; it is removed once
/// done.
/// </summary>
public abstract class Task
{
    public abstract TaskType type();
    public abstract void update();
    public abstract bool done();
}
