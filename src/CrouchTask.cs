/// <summary>
/// Queue task that sets the humain crouching when updated; done always reports true.
/// </summary>
public class CrouchTask : Task
{
    private Humain humain;

    public CrouchTask(Humain humain)
    {
        this.humain = humain;
    }

    public override TaskType type() { return TaskType.crouch; }

    public override void update()
    {
        humain.isCrouching = true;
    }

    public override bool done() { return true; }
}
