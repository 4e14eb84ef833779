// Stand-in for the A* Pathfinding Project (Pathfinding): the scene's pathfinding object, its graphs, the
// nearest-node query, the path that a search returns and the Seeker that asks for one. A search runs at once
// on the first grid graph and hands its path to the callback before StartPath returns.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class AstarPath : MonoBehaviour
    {
        public static AstarPath active;

        public AstarData data = new AstarData();

        public bool isScanning { get; private set; }

        void Awake() => active = this;

        void OnDestroy()
        {
            if (active == this) active = null;
        }

        // Scans every graph, a step per item taken from the enumeration.
        public IEnumerable<Progress> ScanAsync()
        {
            isScanning = true;
            try
            {
                for (int i = 0; i < data.graphs.Length; i++)
                {
                    foreach (float step in data.graphs[i].ScanSteps())
                        yield return new Progress((i + step) / data.graphs.Length);
                }
            }
            finally
            {
                isScanning = false;
            }
        }

        // The node of the first grid graph nearest to the position, walkable or not; null before a scan.
        public NNInfo GetNearest(Vector3 position) => new NNInfo(Grid?.NodeAt(position));

        GridGraph Grid
        {
            get
            {
                foreach (var graph in data.graphs)
                    if (graph is GridGraph grid) return grid;
                return null;
            }
        }

        // Walks from the walkable node nearest the start to the one nearest the end.
        internal static Path FindPath(Vector3 start, Vector3 end)
        {
            var path = new Path();
            var grid = active == null ? null : active.Grid;
            var from = grid?.NearestWalkable(start);
            var to = grid?.NearestWalkable(end);
            var nodes = from == null || to == null ? null : grid.Search(from, to);
            if (nodes == null) path.error = true;
            else path.path = nodes;
            return path;
        }
    }

    // The graphs of the scene's AstarPath; the scene's one holds a single grid graph, which the game sizes.
    public class AstarData
    {
        public NavGraph[] graphs = { new GridGraph() };
    }

    public struct Progress
    {
        public readonly float progress;

        public Progress(float progress) => this.progress = progress;
    }

    public struct NNInfo
    {
        public readonly GraphNode node;

        public NNInfo(GraphNode node) => this.node = node;
    }

    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        // The nodes walked, start first; empty when no path was found.
        public List<GraphNode> path = new List<GraphNode>();
        public bool error;
    }

    public class Seeker : MonoBehaviour
    {
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            var path = AstarPath.FindPath(start, end);
            callback?.Invoke(path);
            return path;
        }
    }
}
