/*
 * Places eight poles around a size.x by size.y rectangle in local XZ at y 0: four at the corners
 * and four at the edge midpoints, each inset 0.1 from the border. EditorSetUp clears and refills
 * the poles array before positioning them, and the array needs at least eight entries.
 */
using UnityEngine;

namespace Rendania.View.Utils
{
	/// <summary>
	/// Makes sure that poles are aligned with the size of the quad.
	/// </summary>
	public class PolesHelper : GameMB
	{
		[SerializeField] private Vector2Int size = new Vector2Int(2, 2);
		[SerializeField] private MeshRenderer[] poles;

		void SetUpPoles()
		{
			// Poles go around from the (0,0) corner. For example, with the default 2×2 size, pole
			// 1 sits at (0.1, 1) and pole 4 at (1.9, 1.9).
			SetPole(0, 0.1f, 0.1f);
			SetPole(1, 0.1f, size.y / 2f);
			SetPole(2, 0.1f, size.y - 0.1f);
			SetPole(3, size.x / 2f, size.y - 0.1f);
			SetPole(4, size.x - 0.1f, size.y - 0.1f);
			SetPole(5, size.x - 0.1f, size.y / 2f);
			SetPole(6, size.x - 0.1f, 0.1f);
			SetPole(7, size.x / 2f, 0.1f);
		}

		void SetPole(int index, float x, float z)
		{
			poles[index].transform.localPosition = new Vector3(x, 0, z);
		}

		private void EditorSetUp()
		{
			poles = null;
			this.EnsureArray(poles, out poles);

			SetUpPoles();
		}
	}
}
