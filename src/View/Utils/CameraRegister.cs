/*
 * Publishes its camera as the overlay camera while enabled, so the most recently enabled instance
 * wins.
 */
using UnityEngine;

namespace Rendania.View.Utils
{
    public class CameraRegister : MB
    {
        [SerializeField] private Camera cam;

        void OnEnable()
        {
            BlackboardService.OverlayCamera.Value = cam;
        }

        void OnDisable()
        {
            // Clears only if this camera is still the registered one, so disabling an older
            // instance does not remove a newer registration.
            if (BlackboardService.OverlayCamera.Value == cam)
            {
                BlackboardService.OverlayCamera.Value = null;
            }
        }

        void Reset()
        {
            this.EnsureComponent(cam, out cam);
        }
    }
}
