/*
 * Each LateUpdate copies only the overlay camera's pitch onto this object, skipping frames while
 * no overlay camera is set.
 */
using UnityEngine;

namespace Rendania.View.Utils
{
    public class LookAtOverlayCameraDirection : MB
    {
        private void LateUpdate()
        {
            if (BlackboardService.OverlayCamera.HasValue)
            {
                transform.rotation = Quaternion.Euler(BlackboardService.OverlayCamera.Value.transform.rotation.eulerAngles.x, 0, 0);
            }
        }
    }
}
