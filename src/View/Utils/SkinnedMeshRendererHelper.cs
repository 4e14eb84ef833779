/*
 * On Awake, applies the serialized skin quality (four bones by default) to the skinned mesh
 * renderer, and Reset fills in the renderer reference.
 */
using UnityEngine;

namespace Rendania.View.Utils
{
	[DisallowMultipleComponent]
	public class SkinnedMeshRendererHelper : MB
	{
		public SkinnedMeshRenderer render;
		public SkinQuality quality = SkinQuality.Bone4;

		private void Awake()
		{
			render.quality = quality;
		}

		void Reset()
		{
			EnsureComponent(render, out render);
		}
	}
}
