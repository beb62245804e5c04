/*
 * Builds a ground-level fan mesh each frame that shows what a followed target can see. The object
 * eases toward the target with SmoothDamp and is pinned to y = 0. Rays fanned across fov around
 * the target's yaw are then cast from the target. Each ray's hit distance, or viewDistance on a
 * miss, places one rim vertex, and neighbouring rim vertices are joined to vertex 0 as triangles.
 * Start must create the mesh before Update writes to it.
 */
using UnityEngine;

public class FieldOfView : MonoBehaviour
{
    public Transform playerToFollowViewPoint;
    public float fov = 90;
    public float correctionAngle = -90;
    public int rayCount = 2;
    public float viewDistance = 15;
    public Vector3 meshOrigin = Vector3.zero;

    /// <summary>
    /// Velocity carried between SmoothDamp calls through ref; it must persist across frames for the
    /// easing to work.
    /// </summary>
    private Vector3 followVelocity = Vector3.zero;
    public float smoothTime = 0.5f;
    private Mesh mesh;
    public bool DebugLines = false;
    public float angle;
    public float angleIcrease;

    // Use this for initialization
    void Start()
    {
        mesh = new Mesh();
        mesh.name = "fieldOfView";
        GetComponent<MeshFilter>().mesh = mesh;
    }

    void Update()
    {
        transform.position = Vector3.SmoothDamp(transform.position, playerToFollowViewPoint.transform.position, ref followVelocity, smoothTime);
        transform.position = new Vector3(transform.position.x, 0, transform.position.z);
        // http://forum.unity3d.com/threads/field-of-view.810399/#post-3994620

        Vector3[] vertices = new Vector3[rayCount + 1 + 1];
        // Vertex 0 is the centre, followed by rayCount + 1 rim points, and each pair of
        // neighbouring rim points gives one triangle. With fov 90 and rayCount 2, angleIcrease is
        // 45 and rays go at -45, 0 and 45 degrees, giving 4 vertices and the triangles (0,1,2) and
        // (0,2,3).
        int[] triangles = new int[rayCount * 3];

        angleIcrease = fov / rayCount;

        vertices[0] = meshOrigin;

        int vertexIndex = 1;
        int triangleIndex = 0;
        float currentAngle = -fov / 2;
        // Offset added to every ray angle so the fan turns with the target's yaw. Rays start from
        // Vector3.right, so the default -90 turns that base direction to forward when the yaw is
        // 0.
        var correctReal = (this.correctionAngle + playerToFollowViewPoint.transform.eulerAngles.y);
        for (int i = 0; i <= rayCount; i++)
        {
            RaycastHit hit;
            float rayLength = viewDistance;
            Vector3 baseDir = Vector3.right;
            Vector3 rayDir = Quaternion.AngleAxis(currentAngle + correctReal, Vector3.up) * baseDir;
            Vector3 meshDir = Quaternion.AngleAxis(currentAngle + correctReal, Vector3.up) * baseDir;
            meshDir.y = 0;
            // A hit shortens the ray, so the fan stops at the first obstacle within viewDistance.
            if (Physics.Raycast(this.playerToFollowViewPoint.transform.position, rayDir, out hit, viewDistance))
            {
                rayLength = hit.distance;
                if (DebugLines)
                {
                    Debug.DrawRay(this.playerToFollowViewPoint.transform.position, rayDir * hit.distance, Color.blue, 0.1f);
                }
            }
            else
            {
                if (DebugLines)
                {
                    Debug.DrawRay(this.playerToFollowViewPoint.transform.position, rayDir * viewDistance, Color.blue, 0.1f);
                }
            }
            vertices[vertexIndex] = meshDir * rayLength;
            // The first ray only places a rim vertex; each later ray closes a triangle with the
            // previous one.
            if (i > 0)
            {
                triangles[triangleIndex + 0] = 0;
                triangles[triangleIndex + 1] = vertexIndex - 1;
                triangles[triangleIndex + 2] = vertexIndex;

                triangleIndex += 3;
            }
            vertexIndex++;
            currentAngle += angleIcrease;
        }

        mesh.vertices = vertices;
        mesh.triangles = triangles;
    }
}
