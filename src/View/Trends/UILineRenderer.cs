using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Trends
{
    /// <summary>
    /// Draws a polyline through points given in grid cells: with a grid of 6 x 4 on a 300 x 200
    /// rect, the point (2, 1) sits at (100, 50). Each segment is a quad of the set thickness.
    /// Setting the points or the grid redraws the line.
    /// </summary>
    public class UILineRenderer : Graphic
    {
        [SerializeField] Vector2Int grid = new Vector2Int(1, 1);
        [SerializeField] List<Vector2> linePoints = new List<Vector2>();
        [SerializeField] float thickness = 10f;

        public Vector2Int gridSize
        {
            get => grid;
            set
            {
                grid = value;
                SetVerticesDirty();
            }
        }

        public List<Vector2> points
        {
            get => linePoints;
            set
            {
                linePoints = value;
                SetVerticesDirty();
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();

            if (linePoints == null || linePoints.Count < 2)
                return;

            var cellWidth = rectTransform.rect.width / grid.x;
            var cellHeight = rectTransform.rect.height / grid.y;

            for (int i = 0; i < linePoints.Count - 1; i++)
            {
                var from = new Vector2(linePoints[i].x * cellWidth, linePoints[i].y * cellHeight);
                var to = new Vector2(linePoints[i + 1].x * cellWidth, linePoints[i + 1].y * cellHeight);
                DrawSegment(i, from, to, vh);
            }
        }

        void DrawSegment(int index, Vector2 from, Vector2 to, VertexHelper vh)
        {
            // The quad is widened across the segment's direction, half the thickness each side.
            var direction = (to - from).normalized;
            var offset = new Vector2(-direction.y, direction.x) * (thickness / 2);

            var vertex = UIVertex.simpleVert;
            vertex.color = color;
            int start = index * 4;

            vertex.position = from - offset;
            vh.AddVert(vertex);
            vertex.position = from + offset;
            vh.AddVert(vertex);
            vertex.position = to + offset;
            vh.AddVert(vertex);
            vertex.position = to - offset;
            vh.AddVert(vertex);

            vh.AddTriangle(start, start + 1, start + 2);
            vh.AddTriangle(start + 2, start + 3, start);
        }
    }
}
