using UnityEngine;

/// <summary>
/// Turns the humain toward a point; it keeps facing it until a walk starts.
/// </summary>
public class WatchTask : Task
{
    private Humain humain;
    private Vector3 point;

    public WatchTask(Humain humain, Vector3 point)
    {
        this.humain = humain;
        this.point = point;
    }

    public override TaskType type() { return TaskType.watch; }

    public override void update()
    {
        humain.watchPoint = point;
        humain.watchPointFlag = true;
    }

    public override bool done() { return true; }
}
