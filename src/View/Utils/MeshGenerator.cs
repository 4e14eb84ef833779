/*
 * Builds a flat grid of resolution×resolution quads spanning 0 to 1 in the local XY plane and
 * assigns it to the MeshFilter. Each quad gets its own four vertices, so no vertex is shared
 * between neighbouring quads. Regenerate runs four steps in a fixed order, and the last step reads
 * the arrays that the first three fill. UVs repeat the vertex positions, so a texture spans the
 * whole grid once. Start builds the mesh by itself only when remote is false; otherwise Regenerate
 * has to be called from outside.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Rendania.View.Utils
{
	// Custom Quad Mesh
	public class MeshGenerator : MonoBehaviour
	{
		//Private Serialized Fields
		[SerializeField] private int resolution = 1;
		[SerializeField] private MeshFilter meshFilter;
		[SerializeField] private bool remote;

		//Internal Values
		private Vector3[] vertices;
		private Vector2[] uvs;
		private int[] triangles;

		// Instance of our mesh
		private Mesh mesh;

		private void Start()
		{
			if (!remote)
				Regenerate();
		}

		// Generating Mesh Script
		public void Regenerate()
		{
			CreateVertices();
			CreateTriangles();
			CreateUV();
			CreateMesh();
		}

		// The Vertices of the Mesh
		void CreateVertices()
		{
			// Example: resolution 2 gives 4 quads, a step of 0.5 and 16 vertices.
			var quads = resolution * resolution;
			var step = 1.0f / resolution;

			vertices = new Vector3[quads * 4];

			int index = 0, vertex = 0;

			for (int x = 0; x < resolution; x++)
			{
				for (int z = 0; z < resolution; z++)
				{
					var xPos = x * step;
					var zPos = z * step;

					// Corners go bottom-left, bottom-right, top-left, top-right; CreateTriangles
					// and CreateUV depend on this order.
					vertices[vertex++] = new Vector3(xPos, zPos, 0);
					vertices[vertex++] = new Vector3(xPos + step, zPos, 0);
					vertices[vertex++] = new Vector3(xPos, zPos + step, 0);
					vertices[vertex++] = new Vector3(xPos + step, zPos + step, 0);
				}
			}
		}

		// The Triangles of the Mesh
		void CreateTriangles()
		{
			var quads = resolution * resolution;

			triangles = new int[quads * (2 * 3)];

			int vertex = 0, index = 0;

			for (int i = 0; i < quads; i++)
			{
				var vStart = i * 4;

				// Triangles (0,3,1) and (0,2,3) split each quad along one diagonal, and their
				// winding sets which side faces the camera.
				triangles[index++] = vStart + 0;
				triangles[index++] = vStart + 3;
				triangles[index++] = vStart + 1;
				triangles[index++] = vStart + 0;
				triangles[index++] = vStart + 2;
				triangles[index++] = vStart + 3;
			}
		}

		// UV maps
		void CreateUV()
		{
			var quads = resolution * resolution;
			var step = 1.0f / resolution;

			uvs = new Vector2[quads * 4];

			int index = 0, uv = 0;

			for (int x = 0; x < resolution; x++)
			{
				for (int z = 0; z < resolution; z++)
				{
					var xPos = x * step;
					var zPos = z * step;

					uvs[uv++] = new Vector3(xPos, zPos);
					uvs[uv++] = new Vector3(xPos + step, zPos);
					uvs[uv++] = new Vector3(xPos, zPos + step);
					uvs[uv++] = new Vector3(xPos + step, zPos + step);
				}
			}
		}

		void CreateMesh()
		{
			mesh = new Mesh();

			// Above 60000 vertices the mesh switches to 32-bit indices. For example, resolution
			// 123 gives 60516 vertices, while resolution 122 gives 59536 and keeps the default
			// format.
			if (vertices.Length > 60000)
				mesh.indexFormat = IndexFormat.UInt32;

			// Vertices are assigned before triangles because Unity checks triangle indices against
			// the current vertex count.
			mesh.vertices = vertices;
			mesh.triangles = triangles;

			mesh.uv = uvs;

			meshFilter.mesh = mesh;
		}

		/// <summary>
		/// Reset runs in the editor when the component is added or reset, and fills in meshFilter
		/// from the same GameObject.
		/// </summary>
		private void Reset()
		{
			meshFilter = GetComponent<MeshFilter>();
		}
	}
}
