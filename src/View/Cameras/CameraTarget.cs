/*
 * Routes focus request and release events to the camera controller's target, accepting either a
 * map field coordinate, resolved to that field's transform, or a transform directly.
 */
using UnityEngine;
using UniRx;
using Rendania.Controller;

namespace Rendania.View.Cameras
{
	public class CameraTarget : GameMB
	{
		[SerializeField] CameraController cameraController;

		void Start()
		{
			GameBlackboardService.OnFocusRequested.Subscribe(Focus).AddTo(this);
			GameBlackboardService.OnFocusReleased.Subscribe(ReleaseFocus).AddTo(this);
			
			GameBlackboardService.OnFocusTransformRequested.Subscribe(Focus).AddTo(this);
			GameBlackboardService.OnFocusTransformReleased.Subscribe(ReleaseFocus).AddTo(this);
		}

		public void Focus(Vector2Int field) => Focus(MapService.Fields.Get(field).transform);

		public void Focus(Transform transform) => cameraController.target = transform;

		public void ReleaseFocus(Vector2Int field) => ReleaseFocus(MapService.Fields.Get(field).transform);
		
		public void ReleaseFocus(Transform transform)
		{
			// Clears the target only if it is still this transform, so releasing an older focus
			// never cancels a newer one.
			if (cameraController.target == transform)
				cameraController.target = null;
		}
	}
}
