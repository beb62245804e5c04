using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

/// <summary>
/// Walks the humain along the route from source to destPoint. The route is asked for at creation;
/// reached points are removed from patrolWayPoints. Humain redraws the route when a walk is added
/// or ends, not at each reached point.
/// </summary>
public class WalkTask : Task
{
    private Humain humain;
    public Vector3 destPoint;
    public bool pathCalculating;
    public bool pathCalculated;
    public bool isCanceled;
    public List<Vector3> patrolWayPoints = new List<Vector3>();

    public WalkTask(Humain humain, Vector3 dest, Vector3 source)
    {
        this.humain = humain;
        destPoint = dest;
        // Set before asking, as the answer may come back during the call.
        pathCalculating = true;
        PathCalculator.GetInstance().GetPath(onPathDone, source, dest);
    }

    private void onPathDone(Path p)
    {
        pathCalculating = false;
        if (p.error || p.vectorPath == null || p.vectorPath.Count == 0)
        {
            Debug.Log("walk canceled " + p.errorLog);
            isCanceled = true;
            return;
        }
        patrolWayPoints = new List<Vector3>(p.vectorPath);
        pathCalculated = true;
    }

    public override TaskType type() { return TaskType.walk; }

    public override void update()
    {
        humain.watchPointFlag = false;
        if (!pathCalculated || patrolWayPoints.Count == 0) { return; }

        // Points are followed on the humain's own height; only x and z count.
        Vector3 position = humain.transform.position;
        Vector3 next = patrolWayPoints[0];
        next.y = position.y;
        Vector3 toNext = next - position;
        float step = humain.speedWalk * Time.deltaTime;
        if (toNext.magnitude <= step)
        {
            humain.transform.position = next;
            patrolWayPoints.RemoveAt(0);
            return;
        }
        humain.transform.LookAt(next, Vector3.up);
        humain.transform.position = position + toNext.normalized * step;
    }

    public override bool done()
    {
        return isCanceled || (pathCalculated && patrolWayPoints.Count == 0);
    }
}
