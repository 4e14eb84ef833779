/*
 * UI Graphic that draws a grid of hollow rectangles, one frame per cell, sized to its
 * RectTransform. OnPopulateMesh clears the mesh, derives the cell size from the rect and gridSize,
 * then calls DrawCell row by row. Each cell adds 8 vertices and 8 triangles, and the triangle
 * indices depend on that fixed count and on the mesh starting empty.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Rendania.View.Trends
{
    public class UIGridRenderer : Graphic
    {
        [SerializeField] Vector2Int gridSize = new Vector2Int(1, 1);
        /// <summary>
        /// Every frame edge is inset by thickness / √2, so a line shared by two cells is thickness
        /// · √2 wide, about 14.1 for a thickness of 10.
        /// </summary>
        [SerializeField] float thickness = 10f;

        float width;
        float height;
        float cellWidth;
        float cellHeight;

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();

            width = rectTransform.rect.width;
            height = rectTransform.rect.height;

            // For example, a 400 by 200 rect with gridSize (4, 2) gives 100 by 100 cells.
            cellWidth = width / gridSize.x;
            cellHeight = height / gridSize.y;

            int index = 0;
            // Rows are the outer loop and columns the inner one, so index = row * gridSize.x +
            // col.
            for (int row = 0; row < gridSize.y; row++)
            {
                for (int col = 0; col < gridSize.x; col++)
                {
                    DrawCell(col, row, index++, vh);
                }
            }
        }

        void DrawCell(int x, int y, int index, VertexHelper vh)
        {
            UIVertex vertex = UIVertex.simpleVert;
            vertex.color = color;

            float xPos = cellWidth * x;
            float yPos = cellHeight * y;
            float offset = Mathf.Sqrt(thickness * thickness / 2);

            // Outer corners sit on the cell lines except at the grid border, where they are pushed
            // out by offset, so the border lines also get an offset outside plus an offset inset.
            float bottomLeftX = 0;
            if (x == 0)
                bottomLeftX += offset;

            float bottomLeftY = 0;
            if (y == 0)
                bottomLeftY += offset;

            float topRightX = 0;
            if (x == gridSize.x - 1)
                topRightX += offset;

            float topRightY = 0;
            if (y == gridSize.y - 1)
                topRightY += offset;

            //outer
            vertex.position = new Vector3(xPos - bottomLeftX,
                                          yPos - bottomLeftY);
            // Vertex i is the outer bottom-left corner, followed by i+1 top-left, i+2 top-right
            // and i+3 bottom-right.
            vh.AddVert(vertex);
            vertex.position = new Vector3(xPos - bottomLeftX,
                                          yPos + cellHeight + topRightY);
            vh.AddVert(vertex);
            vertex.position = new Vector3(xPos + cellWidth + topRightX,
                                          yPos + cellHeight + topRightY);
            vh.AddVert(vertex);
            vertex.position = new Vector3(xPos + cellWidth + topRightX,
                                          yPos - bottomLeftY);
            vh.AddVert(vertex);

            //inner
            vertex.position = new Vector3(xPos + offset,
                                          yPos + offset);
            // The inner corners i+4 to i+7 follow the same order, inset by offset on every side.
            vh.AddVert(vertex);
            vertex.position = new Vector3(xPos + offset,
                                          yPos + (cellHeight - offset));
            vh.AddVert(vertex);
            vertex.position = new Vector3(xPos + (cellWidth - offset),
                                          yPos + (cellHeight - offset));
            vh.AddVert(vertex);
            vertex.position = new Vector3(xPos + (cellWidth - offset),
                                          yPos + offset);
            vh.AddVert(vertex);

            //triangles
            int i = index * 8;
            // The base index is index * 8 because each earlier cell added exactly 8 vertices. Each
            // triangle pair fills one strip between the outer and inner corners, in the order
            // left, top, right, bottom, which leaves the centre open.
            vh.AddTriangle(i, i + 1, i + 5);
            vh.AddTriangle(i + 5, i + 4, i);
            vh.AddTriangle(i + 1, i + 2, i + 6);
            vh.AddTriangle(i + 6, i + 5, i + 1);
            vh.AddTriangle(i + 2, i + 3, i + 7);
            vh.AddTriangle(i + 7, i + 6, i + 2);
            vh.AddTriangle(i + 3, i, i + 4);
            vh.AddTriangle(i + 4, i + 7, i + 3);
        }

        /// <summary>
        /// This exposes the serialized size as read-only.
        /// </summary>
        public Vector2Int GetGridSize() => gridSize;
    }
}
