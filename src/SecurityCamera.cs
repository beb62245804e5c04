/*
 * Once the game has started, scans a fan of rays from originPoint each frame, drawing each ray and
 * placing a mark where it lands. A ray that hits a Player not hidden in smoke raises the alert,
 * tints that ray's mark and calls the guards in range. Other hits show the mark, tinted by the
 * current alert state. Lines are rebuilt every frame as new LineRenderer objects under a child
 * holder after the previous ones are destroyed, and one mark object per ray is kept in two
 * parallel arrays.
 */
using System.Collections.Generic;
using UnityEngine;

public class SecurityCamera : MonoBehaviour
{
    private Color alertColor = Color.red;

    private GameObject holder;
    [Header("Markings")]
    public GameObject markPrefab;
    /// <summary>
    /// Read from the prefab in Start, before CastCone reassigns markPrefab, and used to restore the
    /// marks after an alert.
    /// </summary>
    Color initMarkcolor;
    public GameObject[] markPrefabs;
    public SpriteRenderer[] markPrefabRenders;

    [Header("Settings")]
    public float coneAngle = 26f;          // total cone angle in degrees
    public int rayCount = 5;               // number of rays to cast
    public float rayDistance = 11f;         // max length of each ray
    public float lineWidth = 0.02f;
    public float callGuardRange = 10.0f;

    [Header("References")]
    public Transform originPoint;
    public Material lineMaterial;
    public Material lineMaterialAlert;
    private Transform lineHolder;
    /// <summary>
    /// Number of marks currently built; it starts at 0, so the first Update builds them.
    /// </summary>
    private int currentMarks = 0;
    void Start()
    {
        InGameManager.GetInstance().addSecurityCamera(this);
        holder = new GameObject("RayLines");
        holder.transform.parent = transform;
        lineHolder = holder.transform;
        initMarkcolor = markPrefab.transform.GetChild(0).GetComponent<SpriteRenderer>().color;
    }

    void Update()
    {
        if (!InGameManager.GetInstance().gameStarted()){ return;}
        createMarks();
        CastCone(originPoint.position, originPoint.forward, originPoint.rotation);
    }

    /// <summary>
    /// Rebuilds both arrays with a fresh mark per ray whenever rayCount differs from the built
    /// count, so CastCone can index them by ray.
    /// </summary>
    void createMarks()
    {
        if (currentMarks == this.rayCount)
        {
            return;
        }
        currentMarks = rayCount;
        markPrefabs = new GameObject[currentMarks];
        markPrefabRenders = new SpriteRenderer[currentMarks];
        for (int i = 0; i < currentMarks; i++)
        {
            markPrefabs[i] = GameObject.Instantiate(markPrefab);
            markPrefabRenders[i] = markPrefabs[i].transform.GetChild(0).GetComponent<SpriteRenderer>();
        }
    }

    public void CastCone(Vector3 origin, Vector3 forward, Quaternion rotation)
    {
        ClearOldLines();        

        forward = forward.normalized;
        Quaternion baseRotation = Quaternion.LookRotation(forward, rotation * Vector3.up);

        int ignoreLayer = LayerMask.GetMask("Smoke");

        for (int i = 0; i < rayCount; i++)
        {
            // A single ray points straight ahead.
            float t = rayCount > 1 ? (float)i / (rayCount - 1) : 0.5f;
            // Rays are spread evenly from -coneAngle/2 to +coneAngle/2. With 5 rays over 26
            // degrees, t is 0, 0.25, 0.5, 0.75 and 1, giving -13, -6.5, 0, 6.5 and 13 degrees.
            float offsetAngle = Mathf.Lerp(-coneAngle / 2f, coneAngle / 2f, t);

            // Turning about the origin's own up axis keeps the fan in the camera's tilted plane.
            Quaternion localOffset = Quaternion.AngleAxis(offsetAngle, rotation * Vector3.up);
            Vector3 dir = localOffset * baseRotation * Vector3.forward;

            // markPrefab now refers to this ray's mark, which starts hidden and is shown only for
            // a non-player hit.
            markPrefab = markPrefabs[i];
            markPrefab.SetActive(false);

            Vector3 endPoint;
            // Inverting the mask lets rays pass through the Smoke layer.
            if (Physics.Raycast(origin, dir, out RaycastHit hit, rayDistance, ~ignoreLayer))
            {
                endPoint = hit.point;
                Player pl = hit.transform.gameObject.GetComponent<Player>();
                if (pl != null && !pl.isHiddenInSmoke())
                {
                    InGameManager.GetInstance().gameControler.setAlert();
                    markPrefabRenders[i].color = alertColor;
                    callGuards(pl);
                }
                else
                {                  
                    //-- we dont want the mark to float exactly on layer => decal
                    Vector3 nextPositionMark = hit.point;
                    nextPositionMark.y += 0.005f;
                    markPrefab.transform.position = nextPositionMark;
                    markPrefab.SetActive(true);
                    if (InGameManager.GetInstance().gameControler.alert)
                    {
                        markPrefabRenders[i].color = alertColor;
                    }
                    else
                    {
                        markPrefabRenders[i].color = initMarkcolor;
                    }
                }
                
                
            }
            else
            {
                endPoint = origin + dir * rayDistance;
            }

            DrawLine(origin, endPoint);
        }
    }

    void callGuards(Player pl)
    {
        List<EvilGard> gards = InGameManager.GetInstance().allEvilGard();
        Vector3 cameraPosition = this.transform.position;
        foreach (EvilGard gard in gards)
        {
            // Distance is measured from this object's position, not from originPoint, and a guard
            // exactly at callGuardRange is still called.
            if ((cameraPosition - gard.transform.position).magnitude <= this.callGuardRange)
            {
                gard.playerCalled(pl.transform.position);
            }
        }
    }

    /// <summary>
    /// The material is picked from the alert state at draw time, so lines drawn after an alert in
    /// the same scan already use the alert material.
    /// </summary>
    void DrawLine(Vector3 start, Vector3 end)
    {
        GameObject lineObj = new GameObject("RayLine");
        lineObj.transform.parent = lineHolder;
        LineRenderer lr = lineObj.AddComponent<LineRenderer>();
        if (InGameManager.GetInstance().gameControler.alert)
        {
            lr.material = lineMaterialAlert;
        }
        else
        {
            lr.material = lineMaterial;
        }
        
        lr.positionCount = 2;
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);
        lr.startWidth = lineWidth;
        lr.endWidth = lineWidth;
        lr.useWorldSpace = true;
    }

    /// <summary>
    /// Marks tinted by the last alarm go back to their original colour.
    /// </summary>
    public void gameRetry()
    {
        // No marks exist before the first scan.
        if (markPrefabRenders == null)
        {
            return;
        }
        foreach (SpriteRenderer r in markPrefabRenders)
        {
            r.color = initMarkcolor;
        }
    }

    void ClearOldLines()
    {
        // Destroy takes effect at the end of the frame, so the old lines are gone before the next
        // scan.
        foreach (Transform child in lineHolder)
        {
            Destroy(child.gameObject);
        }
    }
}
