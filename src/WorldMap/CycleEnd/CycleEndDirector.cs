/*
 * Plays the end-of-cycle cutscene on the world map and publishes its progress on the shared
 * cycle-end phase stream. When AnimationRequested arrives, it hides the overlay UI, locks input
 * and the camera, plays a sound, zooms and pans the camera, runs the timeline, then publishes
 * MapGenerationRequested. Intermediate phases are published along the way so other listeners can
 * react. When CycleEnded arrives, it restores the UI and input. Subscriptions are tied to this
 * object's lifetime through AddTo.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

namespace Rendania.WorldMap.CycleEnd
{
    public class CycleEndDirector : WorldMB
    {
        [SerializeField]
        private Vector3 targetCameraPos = new Vector3(0f, -2f, 0f);

        [SerializeField]
        private float cameraMoveDuration = 2f;

        [SerializeField]
        private PlayableDirector playable;

        [SerializeField]
        private float timeToResetMap = 9.15f;
        

        private void Start()
        {
            PrepareForEvents();
        }

        private void PrepareForEvents()
        {
            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.AnimationRequested)
                .Subscribe(_ => Play())
                .AddTo(this);
            
            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.CycleEnded)
                .Subscribe(_ => RestoreMap())
                .AddTo(this);
        }

        private void Play()
        {
            AnimateEnd().Forget();
        }

        /// <summary>
        /// Steps run in a fixed order. AnimationsSequenceStartd is emitted after UI and input go
        /// off. MainAnimationStarted is emitted only once the camera move has finished.
        /// MapGenerationRequested follows timeToResetMap seconds of timeline playback. AnimateEnd
        /// itself never emits CycleEnded, so the UI stays hidden until that phase arrives from
        /// elsewhere.
        /// </summary>
        private async UniTaskVoid AnimateEnd()
        {
            SwitchUI(false);
            SwitchInput(false);

            PlayInitialSound();
            DispatchSeqnenceStartEvent();

            ZoomCamera();

            await MoveCamera();
            DispatchMainAnimationStartEvent();

            await ExecutePlayable();

            EndCycle();
        }

        private void RestoreMap()
        {
            SwitchUI(true);
            SwitchInput(true);
        }

        private async UniTask ExecutePlayable()
        {
            playable.Play();
            // The wait is a fixed delay rather than the playable's own duration, so timeToResetMap
            // has to be kept in step with the timeline asset.
            await Tasks.DelaySec(timeToResetMap, GetDestroyToken());
        }

        private void DispatchSeqnenceStartEvent()
        {
            WorldBlackboardService.OnCycleEndPhase.OnNext(CycleEndPhase.AnimationsSequenceStartd);
        }

        private void DispatchMainAnimationStartEvent()
        {
            WorldBlackboardService.OnCycleEndPhase.OnNext(CycleEndPhase.MainAnimationStarted);
        }

        private void EndCycle()
        {
            WorldBlackboardService.OnCycleEndPhase.OnNext(CycleEndPhase.MapGenerationRequested);
        }

        private void SwitchUI(bool isOn)
        {
            BlackboardService.OverlayCamera.Value.enabled = isOn;
        }

        /// <summary>
        /// Each lock flag is the inverse of isOn. This component is passed as the key for every
        /// lock, so RestoreMap releases the same locks that AnimateEnd set.
        /// </summary>
        private void SwitchInput(bool isOn)
        {
            InputService.SwitchInput(this, !isOn);
            WorldController.CameraController.MovementLock.SwitchLock(this, !isOn);
            WorldController.CameraController.ZoomLock.SwitchLock(this, !isOn);
        }

        private UniTask MoveCamera()
        {
            return WorldController.CameraController.MoveTo(targetCameraPos, Ease.InOutSine, cameraMoveDuration);
        }

        private void ZoomCamera()
        {
            WorldController.CameraController.ForceSetZoom(0.8f);
        }

        private void PlayInitialSound()
        {
            SoundsManager.PlaySoundEffect(Sounds.CycleEndStart);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(playable, out playable);
        }
    }
}
