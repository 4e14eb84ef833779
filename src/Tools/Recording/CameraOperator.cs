/*
 * Base for operators that drive one Cinemachine virtual camera through a shot. Shoot stores the
 * target transform and callback, bumps the shot counter, aims and raises the camera, then calls
 * the subclass. Cut lowers the camera, calls the subclass and fires the callback, and acts only
 * once per shot. While a shot runs, Update forwards to OnUpdate.
 */
using System;
using Cinemachine;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Rendania.Tools.Recording
{
    public abstract class CameraOperator : GameMB
    {
        public abstract RecordingTarget Target { get; }
        [SerializeField] private bool lookAtTarget = true;
        
        public bool isActive = true;

        [SerializeField] private Animator animator;
        [SerializeField] private CinemachineVirtualCamera virtualCamera;

        private Transform target;
        private Action onCompleted;
        private bool isShooting;
        /// <summary>
        /// Bumped by each Shoot; a pending animation delay compares it to know whether its shot is
        /// still current.
        /// </summary>
        private int shotId;

        private Randomizer<AnimationClip> animsRandomizer = new();

        protected abstract void OnShoot();
        protected abstract void OnCut();
        public abstract bool CanShoot();
        /// <summary>
        /// The director adds an operator once per clip counted here, weighting its picks.
        /// </summary>
        public int AnimationsCount => animator.runtimeAnimatorController.animationClips.Length;


        protected virtual void OnUpdate() { }

        public void Shoot(
            Transform target,
            Action onCompleted
        ) {
            this.target = target;
            this.onCompleted = onCompleted;
            isShooting = true;
            shotId++;
            SetTarget(target);
            PrepareCamera();
            OnShoot();
        }

        protected void SetTarget(Transform target) {
            virtualCamera.Follow = target;
            virtualCamera.LookAt = lookAtTarget ? target : null;
        }

        private void PrepareCamera() {
            // Priority 1 outranks idle operators at 0, so the Cinemachine brain cuts to this
            // camera.
            virtualCamera.Priority = 1;
        }

        private void ResetCamera() {
            virtualCamera.Priority = 0;
        }

        protected void MoveTargetTo(Vector3 pos) {
            target.position = pos;
        }


        public void Cut() {
            if (!isShooting) {
                return;
            }

            isShooting = false;
            ResetCamera();
            OnCut();
            CompleteShot();
        }

        private void CompleteShot() {
            onCompleted();
        }

        protected void PlayRandomAnimation() {
            PlayAnimationAsync(GetRandomAnimation()).Forget();
        }

        private async UniTaskVoid PlayAnimationAsync(AnimationClip anim) {
            if (DebugModes.DeepLogs) {
                Log.Info($"[Rec] {GetType().Name} PLAY {anim.name}");
            }

            // Assumes each clip has a Base Layer state of the same name.
            animator.Play($"Base Layer.{anim.name}");
            var shot = shotId;
            // Waits 10% past the clip, e.g. a 4 s clip cuts at 4.4 s; if a newer shot started
            // meanwhile, the counter differs and this stale wait does not cut it.
            await Tasks.DelaySec(anim.length * 1.1f, GetDestroyToken(), true);
            if (shot != shotId) {
                return;
            }
            if (DebugModes.DeepLogs) {
                Log.Info($"[Rec] {GetType().Name} CUT {anim.name}");
            }

            Cut();
        }

        private AnimationClip GetRandomAnimation() {
            return animsRandomizer.GetRandomFrom(animator.runtimeAnimatorController.animationClips);
        }

        protected string GetRandomFrom(string[] anims) {
            return anims.RandomElement();
        }


        private void Update() {
            if (isShooting) {
                OnUpdate();
            }
        }

        protected virtual void EditorSetUp() {
            this.EnsureComponent(animator, out animator);
            this.EnsureComponent(virtualCamera, out virtualCamera);
        }
    }
}
