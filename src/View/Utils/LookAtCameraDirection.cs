/*
 * Once the game is ready, copies the main camera's yaw onto this object, then repeats on every
 * camera-rotated event until the subscription is disposed with the component.
 */
using UniRx;
using UnityEngine;

namespace Rendania.View.Utils
{
    public class LookAtCameraDirection : GameMB
    {
        private void Start()
        {
            CallWhenGameReady(SetUp);
        }

        private void SetUp()
        {
            GameBlackboardService.OnCameraRotated.Subscribe(AdjustRotation).AddTo(this);
            AdjustRotation(GameController.MainCamera.transform);
        }

        private void AdjustRotation(Transform cam)
        {
            transform.rotation = Quaternion.Euler(0, cam.rotation.eulerAngles.y, 0);
        }
    }
}
