/*
 * Turns a configured transform to face another transform's tile, a little on every frame. LookAt
 * builds a yaw-only target rotation from both positions rounded to whole tiles, then subscribes
 * RotateTowards to the per-frame stream. The resulting LookAtCommand is the shared state that
 * holds both that target and that subscription. Starting a new look, reaching the target or
 * disabling the object disposes that subscription.
 */
using UniRx;
using UnityEngine;

namespace Rendania.Controller
{
    public abstract class EGCharacterController : GameMB
    {
        [SerializeField]
        private Transform toRotate;

        private float rotationSpeed = 2;

        private LookAtCommand lookAtCommand;

        public void LookAt(Transform target)
        {
            // Stops any earlier turn first, so only one per-frame subscription drives toRotate at
            // a time.
            lookAtCommand?.Dispose();
            lookAtCommand = new LookAtCommand(GetTargetRot(target), RXService.EveryUpdate().Subscribe(RotateTowards));
        }

        private Quaternion GetTargetRot(Transform target)
        {
            var targetPos = RoundPosToTile(target.position);
            var myPos = RoundPosToTile(transform.position);
            var direction = (targetPos - myPos);
            var rot = Quaternion.LookRotation(direction, Vector3.up);
            // Only the yaw is kept, so a height difference between the two tiles never tilts the
            // model.
            return Quaternion.Euler(0, rot.eulerAngles.y, 0);
        }

        private Vector3 RoundPosToTile(Vector3 position)
        {
            // Mathf.RoundToInt sends exact halves to the even integer, so x 2.5 becomes 2 and 3.5
            // becomes 4.
            var x = Mathf.RoundToInt(position.x);
            var z = Mathf.RoundToInt(position.z);
            return new Vector3(x, position.y, z);
        }

        private void RotateTowards(long delta)
        {
            // Turns by at most rotationSpeed degrees per update, so a 90 degree turn takes 45
            // updates.
            toRotate.localRotation = Quaternion.RotateTowards(toRotate.localRotation, lookAtCommand.target, rotationSpeed);

            var angle = Quaternion.Angle(toRotate.localRotation, lookAtCommand.target);
            if (angle < Mathf.Epsilon)
            {
                lookAtCommand.Dispose();
            }
        }

        private void OnDisable()
        {
            lookAtCommand?.Dispose();
        }
    }
}
