using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moving platform driven by its switches through currentStat; positions are world points and
/// only the first and last are travelled between.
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
        if (currentStat == PlatformStat.ToStart)
        {
            goingToEnd = false;
        }
        else if (currentStat == PlatformStat.ToEnd)
        {
            goingToEnd = true;
        }

        Vector3 target = goingToEnd ? positions[positions.Count - 1] : positions[0];
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        // Only On turns back at an end; ToStart and ToEnd stay there.
        if (transform.position == target && currentStat == PlatformStat.On)
        {
            goingToEnd = !goingToEnd;
        }
    }
}
