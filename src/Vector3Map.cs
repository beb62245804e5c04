/// <summary>
/// Plain x, y, z for the level JSON.
/// </summary>
public class Vector3Map
{
    public float x;
    public float y;
    public float z;

    public Vector3Map()
    {
    }

    public Vector3Map(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
}
