using UnityEngine;

/// <summary>
/// The planner's camera: jumps over the selected character and scrolls while a screen edge is
/// held.
/// </summary>
public class InGameMainCamera : MonoBehaviour
{
    public Vector3 offset = new Vector3(0f, 15f, -10f);
    public float speed = 10f;

    void Awake()
    {
        InGameManager.GetInstance().m_Camera = this;
    }

    // Update is called once per frame
    void Update()
    {
        this.transform.position += InGameManager.GetInstance().scrollScreen() * speed * Time.deltaTime;
    }

    public void followHumain(Transform t)
    {
        this.transform.position = t.position + offset;
    }
}
