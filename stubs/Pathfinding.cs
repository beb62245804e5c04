// Stand-in for the A* pathfinding package: a small grid A* over the physics scene.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public bool error;
        public string errorLog = "";
        public List<Vector3> vectorPath = new List<Vector3>();

        /// <summary>
        /// Fixed at true in this stub, since the path is complete once StartPath returns; in the A*
        /// Pathfinding Project it stays false until the search has finished.
        /// </summary>
        public bool IsDone() => true;
    }

    // Cells are 1 unit wide, centred on whole x/z. A cell is walkable where a ray down finds ground
    // and no solid collider (triggers and character controllers aside) overlaps the 1.8 above it.
    public static class GridGraph
    {
        const float ClearHeight = 1.8f, FootGap = 0.05f, MaxStep = 0.6f, Sweep = 30;
        const int Margin = 20, MaxExpanded = 20000;
        static readonly int[] StepX = { 1, -1, 0, 0, 1, 1, -1, -1 }, StepZ = { 0, 0, 1, -1, 1, -1, 1, -1 };

        public static Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            var path = new Path();
            int sx = (int)Math.Round(start.x), sz = (int)Math.Round(start.z), ex = (int)Math.Round(end.x), ez = (int)Math.Round(end.z);
            int minX = Math.Min(sx, ex) - Margin, minZ = Math.Min(sz, ez) - Margin;
            int width = Math.Abs(sx - ex) + 2 * Margin + 1, depth = Math.Abs(sz - ez) + 2 * Margin + 1;
            float top = Math.Max(start.y, end.y) + 1;
            var heights = new float?[width * depth];
            float Height(int x, int z)
            {
                if (x < 0 || z < 0 || x >= width || z >= depth) return float.NaN;
                return heights[x + z * width] ??= Probe(minX + x, minZ + z, top);
            }

            int startCell = (sx - minX) + (sz - minZ) * width, endCell = (ex - minX) + (ez - minZ) * width;
            bool startBlocked = float.IsNaN(Height(sx - minX, sz - minZ));
            if (startBlocked) heights[startCell] = start.y;
            var cost = new float[width * depth];
            var parent = new int[width * depth];
            var closed = new bool[width * depth];
            Array.Fill(cost, float.PositiveInfinity);
            cost[startCell] = 0;
            var open = new PriorityQueue<int, float>();
            open.Enqueue(startCell, 0);
            int expanded = 0;
            bool found = false;
            while (!float.IsNaN(Height(ex - minX, ez - minZ)) && open.TryDequeue(out var cell, out _))
            {
                if (closed[cell]) continue;
                if (cell == endCell) { found = true; break; }
                if (++expanded > MaxExpanded) break;
                closed[cell] = true;
                int cx = cell % width, cz = cell / width;
                float h = heights[cell].Value;
                for (var i = 0; i < 8; i++)
                {
                    int nx = cx + StepX[i], nz = cz + StepZ[i], next = nx + nz * width;
                    float nh = Height(nx, nz);
                    if (float.IsNaN(nh) || closed[next]) continue;
                    if (!(cell == startCell && startBlocked) && Math.Abs(nh - h) > MaxStep) continue;
                    if (i >= 4 && (float.IsNaN(Height(nx, cz)) || float.IsNaN(Height(cx, nz)))) continue;
                    float newCost = cost[cell] + (i >= 4 ? 1.41421356f : 1f);
                    if (newCost >= cost[next]) continue;
                    cost[next] = newCost;
                    parent[next] = cell;
                    float dx = nx - (ex - minX), dz = nz - (ez - minZ);
                    open.Enqueue(next, newCost + (float)Math.Sqrt(dx * dx + dz * dz));
                }
            }

            if (found)
            {
                for (var cell = endCell; ; cell = parent[cell])
                {
                    path.vectorPath.Insert(0, new Vector3(minX + cell % width, heights[cell].Value, minZ + cell / width));
                    if (cell == startCell) break;
                }
            }
            else
            {
                path.error = true;
                path.errorLog = float.IsNaN(Height(ex - minX, ez - minZ)) ? "End cell is not walkable"
                    : expanded > MaxExpanded ? "Search limit reached" : "No path found";
            }
            // The callback runs inside StartPath, before it returns. The A* Pathfinding Project
            // instead delivers paths asynchronously, on a later frame or another thread.
            callback?.Invoke(path);
            return path;
        }

        // Ground height of the cell, or NaN when there is no ground or something solid stands on it.
        // A solid overlaps the clearance when the downward sweep enters its top above the feet and
        // the upward sweep enters its bottom below the head (so colliders enclosing it count too).
        static float Probe(float x, float z, float top)
        {
            float ground = float.NaN;
            foreach (var hit in SolidHits(new Vector3(x, top, z), Vector3.down, 1000)) { ground = hit.point.y; break; }
            if (float.IsNaN(ground)) return ground;
            var enteredFromAbove = new HashSet<Collider>();
            foreach (var hit in SolidHits(new Vector3(x, ground + ClearHeight + Sweep, z), Vector3.down, Sweep + ClearHeight - FootGap))
                enteredFromAbove.Add(hit.collider);
            if (enteredFromAbove.Count == 0) return ground;
            foreach (var hit in SolidHits(new Vector3(x, ground - Sweep, z), Vector3.up, Sweep + ClearHeight))
                if (enteredFromAbove.Contains(hit.collider)) return float.NaN;
            return ground;
        }

        // Every non-trigger, non-character collider the ray enters, nearest first.
        static IEnumerable<RaycastHit> SolidHits(Vector3 origin, Vector3 direction, float length)
        {
            for (var i = 0; i < 64 && length > 0 && Physics.Raycast(origin, direction, out RaycastHit hit, length); i++)
            {
                if (!hit.collider.isTrigger && !(hit.collider is CharacterController)) yield return hit;
                float advance = Vector3.Distance(origin, hit.point) + 0.001f;
                origin = hit.point + direction * 0.001f;
                length -= advance;
            }
        }
    }
}
