using UnityEngine;
using UnityEngine.Rendering;

namespace Rendania.View.Utils
{
	/// <summary>
	/// Helps rendering shadows only when the mesh is visible.
	/// Should be put on the actual object containing the mesh in the inner prefab.
	/// </summary>
	[DisallowMultipleComponent]
	public class MeshShadowController : MonoBehaviour
	{
		public Renderer render;

		bool forceOff;

		/// <summary>
		/// Unity calls this only while some camera sees the renderer; forceOff keeps shadows off
		/// regardless.
		/// </summary>
		void OnBecameVisible()
		{
			if (forceOff)
				return;

			render.receiveShadows = true;
			render.shadowCastingMode = ShadowCastingMode.On;
		}

		void OnBecameInvisible()
		{
			render.receiveShadows = false;
			render.shadowCastingMode = ShadowCastingMode.Off;
		}

		/// <summary>
		/// Switching off at once when visible, since no visibility callback will arrive until the
		/// visibility changes.
		/// </summary>
		public void ForceNoShadows()
		{
			forceOff = true;

			if (render.isVisible)
				OnBecameInvisible();
		}

		public void AllowShadows()
		{
			forceOff = false;

			// Shadows return only when currently visible; otherwise the next OnBecameVisible
			// restores them.
			if (render.isVisible)
				OnBecameVisible();
		}

		void Reset()
		{
			render = GetComponent<Renderer>();
		}

		void EditorSetUpShadows()
		{
		}

		void EditorLogMissingMesh()
		{
			if (render == null)
				Debug.LogError("Missing mesh in " + name, this);
		}
	}
}
