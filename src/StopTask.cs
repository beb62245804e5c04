using UnityEngine;

/// <summary>
/// Holds the humain still for its waitTimeToPatroleAgain, counted from the first update, when the
/// task reaches the front of the queue.
/// </summary>
public class StopTask : Task
{
    private Humain humain;
    private float startTime = -1f;

    public StopTask(Humain humain)
    {
        this.humain = humain;
    }

    public override TaskType type() { return TaskType.stop; }

    public override void update()
    {
        if (startTime < 0f)
        {
            startTime = Time.time;
        }
    }

    public override bool done()
    {
        return startTime >= 0f && Time.time - startTime >= humain.waitTimeToPatroleAgain;
    }
}
