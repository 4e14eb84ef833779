/*
 * Each frame, moves this object from its starting local position toward its parent's origin in
 * proportion to the camera's zoomFactor.
 */
using UnityEngine;

namespace Rendania.View.Cameras
{
    public class Listener3D : GameMB
    {
        Vector3 initialpos;

        void Start()
        {
            initialpos = transform.localPosition;
        }

        void Update()
        {
            transform.localPosition =
                Vector3.Lerp(initialpos, Vector3.zero, GameController.CameraController.zoomFactor);
        }
    }
}
