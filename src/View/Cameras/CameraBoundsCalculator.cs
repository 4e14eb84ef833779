/*
 * Clamps a camera position's x to the 0..Fields.width range and its z to the 0..Fields.height
 * range, and leaves y unchanged; until the map is loaded it returns the position as is.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.View.Cameras
{
	public class CameraBoundsCalculator : Serviceable
	{


		public Vector3 ClampPosition(Vector3 currentPos) 
		{
			if (!MapService.Loaded) return currentPos;

			return new Vector3(
				ClampX(currentPos.x), 
				currentPos.y, 
				ClampZ(currentPos.z));
		}

		private float ClampX(float x)
		{
			return Mathf.Clamp(x, 0, MapService.Fields.width);
		}

		private float ClampZ(float z)
		{
			return Mathf.Clamp(z, 0, MapService.Fields.height);
		}

	}
}
