/*
 * Replaces the base class's per-cell UVs with one tile from a sprite sheet for each cell.
 * TileMapEdgesGenerator picks the tile and a rotation from which neighbouring cells exist, looked
 * up through HasField. Tile coordinates are divided by sheetWidth and sheetHeight. uvOffset is
 * subtracted from each tile's low edges and added to its high edges.
 */
using UnityEngine;
using System;

namespace Rendania.View.Utils
{
	// Custom Quad Mesh
	public class MeshGridShapeWithEdgesGenerator : MeshGridShapeGenerator
	{
		[Header("Texture Settings")]
		public float sheetWidth;
		public float sheetHeight;

		public float uvOffset;

		TileMapEdgesGenerator edgesGenerator = new TileMapEdgesGenerator();

		protected override void CreateUV()
		{
			uvs = new Vector2[vertices.Length];

			int index = 0, vertex = 0;

			for (int i = 0; i < fields.Count; i++)
			{
				var data = edgesGenerator.GetDataFor(fields[i], HasField, Constants.Vector2IntZero);

				uvs[vertex] = new Vector2(data.x / sheetWidth - uvOffset, data.y / sheetHeight - uvOffset);
				uvs[vertex + 1] = new Vector2((data.x + 1) / sheetWidth + uvOffset, data.y / sheetHeight - uvOffset);
				uvs[vertex + 2] = new Vector2(data.x / sheetWidth - uvOffset, (data.y + 1) / sheetHeight + uvOffset);
				uvs[vertex + 3] = new Vector2((data.x + 1) / sheetWidth + uvOffset, (data.y + 1) / sheetHeight + uvOffset);

				// Each pass moves corner UVs as follows: bottom-left takes bottom-right's,
				// bottom-right takes top-right's, top-right takes top-left's, and top-left takes
				// bottom-left's. This turns the tile image a quarter turn per pass.
				for (int j = 0; j < data.rotation; j++)
				{
					var t = uvs[vertex + 3];
					uvs[vertex + 3] = uvs[vertex + 2];
					uvs[vertex + 2] = uvs[vertex];
					uvs[vertex] = uvs[vertex + 1];
					uvs[vertex + 1] = t;
				}

				index++;
				vertex += 4;
			}
		}

		bool HasField(int x, int y)
		{
			// Each call scans the whole fields list.
			return fields.Contains(new Vector2Int(x, y));
		}
	}
}
