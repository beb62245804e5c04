using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moving platform driven by its switches through currentStat; positions are world points
/// travelled through in order. On goes back and forth between the first and last point,
/// ToStart and ToEnd stop at theirs, Off stays.
/// </summary>
public class PlatformMoveCtr : MonoBehaviour
{
    public enum PlatformStat
    {
        On,
        Off,
        ToStart,
        ToEnd
    }

    public int PlatformCode;
    public PlatformStat currentStat = PlatformStat.Off;
    public List<Vector3> positions = new List<Vector3>();
    public float speed = 1f;
    private bool goingToEnd = true;
    private int nextPoint = 0;

    void Awake()
    {
        InGameManager.GetInstance().addPlatform(this);
    }

    public void setPaths(List<Vector3> list)
    {
        positions = list;
    }

    void Update()
    {
        if (currentStat == PlatformStat.Off || positions.Count == 0)
        {
            return;
        }
        // Turning back heads first for the point it came from.
        if ((currentStat == PlatformStat.ToStart && goingToEnd) || (currentStat == PlatformStat.ToEnd && !goingToEnd))
        {
            goingToEnd = !goingToEnd;
            nextPoint += goingToEnd ? 1 : -1;
        }

        int last = positions.Count - 1;
        if (nextPoint < 0)
        {
            nextPoint = 0;
        }
        else if (nextPoint > last)
        {
            nextPoint = last;
        }

        Vector3 target = positions[nextPoint];
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        if (transform.position == target)
        {
            // Only On turns back at an end; ToStart and ToEnd stay there.
            if (currentStat == PlatformStat.On && nextPoint == (goingToEnd ? last : 0))
            {
                goingToEnd = !goingToEnd;
            }
            nextPoint += goingToEnd ? 1 : -1;
        }
    }
}
