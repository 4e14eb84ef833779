/*
 * Each frame points the object's forward axis along the camera-to-object direction, billboarding
 * it.
 */
using UnityEngine;

namespace Rendania.View.Utils
{
    public class LookAtCamera : GameMB
    {
        private void Update()
        {
            transform.rotation = Quaternion.LookRotation(transform.position - GameController.MainCamera.transform.position);
        }
    }
}
