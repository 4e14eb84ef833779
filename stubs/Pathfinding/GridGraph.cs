// Stand-in for the A* Pathfinding Project (Pathfinding): the grid graph, its nodes and the path search on it.
// The grid is laid out from its center, size and node size; a scan makes one node per cell, each walkable
// (nothing in the stand-in's scenes carries the physics obstacles that the library's scan looks for: the
// game marks what stands on a field through GraphNode.Walkable). The search is a plain A* over the walkable
// nodes, four neighbours each, one step costing one.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    // A node position in thousandths of a world unit.
    public struct Int3
    {
        const float Precision = 1000f;
        public int x, y, z;

        public Int3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static explicit operator Int3(Vector3 v) => new Int3(
            (int)MathF.Round(v.x * Precision), (int)MathF.Round(v.y * Precision), (int)MathF.Round(v.z * Precision));

        public static explicit operator Vector3(Int3 v) => new Vector3(v.x / Precision, v.y / Precision, v.z / Precision);
    }

    public class GraphNode
    {
        public Int3 position;
        internal readonly int index;

        internal GraphNode(int index, Vector3 position)
        {
            this.index = index;
            this.position = (Int3)position;
        }

        public bool Walkable { get; set; } = true;

        public uint Tag { get; set; }
    }

    public abstract class NavGraph
    {
        // Builds the graph's nodes, giving the progress (0 to 1) after each step.
        internal abstract IEnumerable<float> ScanSteps();
    }

    public class GridGraph : NavGraph
    {
        public Vector3 center;
        public int width;
        public int depth;
        public float nodeSize = 1f;
        internal GraphNode[] nodes;

        public void SetDimensions(int width, int depth, float nodeSize)
        {
            this.width = width;
            this.depth = depth;
            this.nodeSize = nodeSize;
        }

        Vector3 Corner => new Vector3(center.x - width * nodeSize / 2f, center.y, center.z - depth * nodeSize / 2f);

        internal override IEnumerable<float> ScanSteps()
        {
            var built = new GraphNode[width * depth];
            var corner = Corner;
            for (int z = 0; z < depth; z++)
            {
                for (int x = 0; x < width; x++)
                {
                    var position = new Vector3(corner.x + (x + .5f) * nodeSize, corner.y, corner.z + (z + .5f) * nodeSize);
                    built[z * width + x] = new GraphNode(z * width + x, position);
                }
                yield return (z + 1f) / depth;
            }
            nodes = built;
        }

        // The node of the cell that holds the position, or of the nearest cell for a position off the grid.
        internal GraphNode NodeAt(Vector3 position)
        {
            if (nodes == null || nodes.Length == 0) return null;
            var corner = Corner;
            int x = Math.Clamp((int)MathF.Floor((position.x - corner.x) / nodeSize), 0, width - 1);
            int z = Math.Clamp((int)MathF.Floor((position.z - corner.z) / nodeSize), 0, depth - 1);
            return nodes[z * width + x];
        }

        internal GraphNode NearestWalkable(Vector3 position)
        {
            var node = NodeAt(position);
            if (node == null || node.Walkable) return node;
            GraphNode best = null;
            float bestDistance = float.MaxValue;
            foreach (var candidate in nodes)
            {
                if (!candidate.Walkable) continue;
                var p = (Vector3)candidate.position;
                float distance = (p.x - position.x) * (p.x - position.x) + (p.z - position.z) * (p.z - position.z);
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = candidate;
                }
            }
            return best;
        }

        // The walkable nodes from start to end, both included, or null when the end can't be reached.
        internal List<GraphNode> Search(GraphNode start, GraphNode end)
        {
            int count = nodes.Length;
            var cost = new int[count];
            var from = new int[count];
            Array.Fill(cost, int.MaxValue);
            var open = new PriorityQueue<int, int>();
            cost[start.index] = 0;
            from[start.index] = -1;
            open.Enqueue(start.index, Distance(start.index, end.index));
            while (open.TryDequeue(out int current, out int priority))
            {
                if (current == end.index)
                {
                    var path = new List<GraphNode>();
                    for (int i = current; i >= 0; i = from[i]) path.Add(nodes[i]);
                    path.Reverse();
                    return path;
                }
                if (priority > cost[current] + Distance(current, end.index)) continue;
                int cx = current % width, cz = current / width;
                for (int n = 0; n < 4; n++)
                {
                    int nx = cx + (n == 0 ? 1 : n == 1 ? -1 : 0), nz = cz + (n == 2 ? 1 : n == 3 ? -1 : 0);
                    if (nx < 0 || nz < 0 || nx >= width || nz >= depth) continue;
                    int next = nz * width + nx;
                    if (!nodes[next].Walkable || cost[current] + 1 >= cost[next]) continue;
                    cost[next] = cost[current] + 1;
                    from[next] = current;
                    open.Enqueue(next, cost[next] + Distance(next, end.index));
                }
            }
            return null;
        }

        int Distance(int a, int b) => Math.Abs(a % width - b % width) + Math.Abs(a / width - b / width);
    }
}
