using Pathfinding;
using UnityEngine;

/// <summary>
/// Hands path requests to the grid graph, which answers during the request.
/// </summary>
public class PathCalculator
{
    private static PathCalculator m_Instance = null;

    private PathCalculator()
    {
    }

    public static PathCalculator GetInstance()
    {
        if (m_Instance == null)
        {
            m_Instance = new PathCalculator();
        }
        return m_Instance;
    }

    public void GetPath(OnPathDelegate callback, Vector3 start, Vector3 end)
    {
        GridGraph.StartPath(start, end, callback);
    }

    /// <summary>
    /// Paths are delivered during GetPath and not kept, so there is nothing to release.
    /// </summary>
    public void removePath(Path p)
    {
    }
}
