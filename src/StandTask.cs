/// <summary>
/// Queue task that clears the humain's crouching flag when updated; done always reports true.
/// </summary>
public class StandTask : Task
{
    private Humain humain;

    public StandTask(Humain humain)
    {
        this.humain = humain;
    }

    public override TaskType type() { return TaskType.stand; }

    public override void update()
    {
        humain.isCrouching = false;
    }

    public override bool done() { return true; }
}
