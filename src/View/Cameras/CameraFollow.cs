/*
 * Each physics step moves this object a fixed fraction, smoothSpeed, of the remaining distance
 * toward target position plus offset.
 */
using UnityEngine;

namespace Rendania.View.Cameras
{
	public class CameraFollow : MonoBehaviour
	{

		public Transform target;
		public float smoothSpeed = 0.125f;
		public Vector3 offset;

		private void FixedUpdate()
		{
		
			Vector3 desiredPosition = target.position + offset;
			Vector3 smoothedPosition = Vector3.Lerp(transform.position, desiredPosition, smoothSpeed);
			transform.position = smoothedPosition;
		}
		
		void Update()
		{

		}
	}
}
