/*
 * Extension helpers that map world or screen points into a canvas through a UI camera, and turn a
 * transform in 2D toward a point.
 */
using UnityEngine;

namespace Rendania
{
	public static class RectUtils
	{
		public static Vector3 WorldToCanvasPos(this Camera uiCamera, Canvas canvas, Vector3 worldPos)
		{
			if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
			{
				// An overlay canvas works in screen pixels, so the screen point is already the
				// canvas position.
				return uiCamera.WorldToScreenPoint(worldPos);
			}

			Vector3 screenPos = uiCamera.WorldToScreenPoint(worldPos);
			return ScreenToCanvasPos(uiCamera, canvas, screenPos);
		}

		public static Vector3 ScreenToCanvasPos(this Camera uiCamera, Canvas canvas, Vector3 screenPos)
		{
			// moving z position to set it inside the camera
			screenPos.z = (canvas.transform.position - uiCamera.transform.position).magnitude;
			return uiCamera.ScreenToWorldPoint(screenPos);
		}

		public static void LookAt2D(this Transform rect, Vector2 from, Vector2 to, float offset = 90f)
		{
			rect.localRotation = Quaternion.Euler(0f, 0f, (GetTargetRotation(to - from) + offset));
		}

		private static float GetTargetRotation(Vector2 dir)
		{
			// Both components are negated; with the default 90 offset, a direction of (0,1) gives
			// -90 + 90 = 0 degrees.
			return Mathf.Atan2(-dir.y, -dir.x) * Mathf.Rad2Deg;
		}
	}
}
