/*
 * Builds one flat mesh covering a list of grid cells, with one unit quad per cell in the XZ plane
 * at the given height, widened on each side by sizeOffset. Create stores the list, runs the
 * vertex, triangle, UV and mesh steps in that order, and then applies the material. SetMaterial
 * and SetSizeOffset only take effect at the next Create. Cell i owns vertices 4i to 4i+3, and
 * HideField relies on this to change one cell without rebuilding the mesh. CreateUV is virtual so
 * that a subclass can map cells to other parts of a texture.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.View.Utils
{
	// Custom Quad Mesh
	public class MeshGridShapeGenerator : MB
	{
		//Private Serialized Fields
		[SerializeField] private float sizeOffset;
		[SerializeField] private float height = 0.01f;
		[SerializeField] private MeshFilter meshFilter;
		[SerializeField] private MeshRenderer meshRenderer;

		[Header("Manual Refs")]
		[SerializeField] private Material material;

		//Internal Values
		protected Vector3[] vertices;
		protected Vector2[] uvs;
		int[] triangles;

		// Instance of our mesh
		private Mesh mesh;
		/// <summary>
		/// The order of this list sets each cell's vertex block, so HideField and the UV steps
		/// index through it.
		/// </summary>
		protected List<Vector2Int> fields;

		public void Create(List<Vector2Int> fields)
		{
			this.fields = fields;

			Regenerate();
			AssignMaterial();
		}

		// Generating Mesh Script
		private void Regenerate()
		{
			CreateVertices();
			CreateTriangles();
			CreateUV();
			CreateMesh();
		}

		// The Vertices of the Mesh
		void CreateVertices()
		{
			var count = fields.Count;
			vertices = new Vector3[count * 4];

			int index = 0, vertex = 0;

			for (int i = 0; i < count; i++)
			{
				var xPos = (float)fields[i].x;
				var zPos = (float)fields[i].y;

				// Example: cell (2,3) with sizeOffset 0.1 spans x from 1.9 to 3.1 and z from 2.9
				// to 4.1.
				vertices[vertex++] = new Vector3(xPos - sizeOffset, height, zPos - sizeOffset);
				vertices[vertex++] = new Vector3(xPos + 1 + sizeOffset, height, zPos - sizeOffset);
				vertices[vertex++] = new Vector3(xPos - sizeOffset, height, zPos + 1 + sizeOffset);
				vertices[vertex++] = new Vector3(xPos + 1 + sizeOffset, height, zPos + 1 + sizeOffset);
			}
		}

		// The Triangles of the Mesh
		void CreateTriangles()
		{
			var count = fields.Count;
			triangles = new int[count * (2 * 3)];

			int vertex = 0, index = 0;

			for (int i = 0; i < count; i++)
			{
				var vStart = i * 4;

				// The triangle pattern is the same as in MeshGenerator, with corners in
				// bottom-left, bottom-right, top-left, top-right order.
				triangles[index++] = vStart + 0;
				triangles[index++] = vStart + 3;
				triangles[index++] = vStart + 1;
				triangles[index++] = vStart + 0;
				triangles[index++] = vStart + 2;
				triangles[index++] = vStart + 3;
			}
		}

		// UV maps
		protected virtual void CreateUV()
		{
			uvs = new Vector2[vertices.Length];

			int index = 0, vertex = 0;

			for (int i = 0; i < fields.Count; i++)
			{
				var xPos = (float)fields[i].x;
				var zPos = (float)fields[i].y;

				// UVs are the cell's grid coordinates rather than values from 0 to 1, so cell
				// (2,3) maps to UVs 2 to 3 by 3 to 4.
				uvs[vertex++] = new Vector3(xPos, zPos);
				uvs[vertex++] = new Vector3(xPos + 1, zPos);
				uvs[vertex++] = new Vector3(xPos, zPos + 1);
				uvs[vertex++] = new Vector3(xPos + 1, zPos + 1);
			}
		}

		void CreateMesh()
		{
			mesh = new Mesh();

			mesh.vertices = vertices;
			mesh.triangles = triangles;
			mesh.uv = uvs;

			meshFilter.mesh = mesh;
		}

		private void AssignMaterial()
		{
			meshRenderer.sharedMaterial = material;
		}

		public void HideField(Vector2Int field)
		{
			// IndexOf returns -1 for a cell that is not in the list, and then nothing changes. If
			// a cell appears twice, only its first entry is affected.
			var index = fields.IndexOf(field);
			if (index < 0)
				return;

			var xPos = (float)field.x;
			var zPos = (float)field.y;

			int vertex = index * 4;

			// The quad keeps its geometry, but all four corners now sample texture point (0,0).
			uvs[vertex++] = new Vector2(0, 0);
			uvs[vertex++] = new Vector2(0, 0);
			uvs[vertex++] = new Vector2(0, 0);
			uvs[vertex++] = new Vector2(0, 0);

			// Reassigning mesh.uv sends the changed array to the mesh. This requires Create to
			// have run first so that fields, uvs and mesh exist.
			mesh.uv = uvs;
		}

		public void SetMaterial(Material material)
		{
			this.material = material;
		}

		public void SetSizeOffset(float sizeOffset)
		{
			this.sizeOffset = sizeOffset;
		}

		void Generate(List<Vector2Int> fields)
		{
			Create(fields);
		}

		/// <summary>
		/// Fills in the filter and renderer references through EnsureComponent.
		/// </summary>
		private void EditorSetUp()
		{
			this.EnsureComponent(meshFilter, out meshFilter);
			this.EnsureComponent(meshRenderer, out meshRenderer);
		}
	}
}
