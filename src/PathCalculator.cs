using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Hands path requests to the grid graph and keeps the paths whose results are being delivered.
/// </summary>
public class PathCalculator
{
    private static PathCalculator m_Instance = null;
    private List<Path> paths = new List<Path>();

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
        GridGraph.StartPath(start, end, p =>
        {
            paths.Add(p);
            callback(p);
            // The callback may drop its reference before calling removePath, so the delivered path
            // is forgotten here too.
            paths.Remove(p);
        });
    }

    public void removePath(Path p)
    {
        paths.Remove(p);
    }
}
