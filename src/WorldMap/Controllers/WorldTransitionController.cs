/*
 * Switches between the world view and the capital view. Clicking the capital triggers the
 * transition animation, locks input, starts the zoom-in and, after hideWorldDelay, swaps to the
 * capital objects. Closing the capital animates, waits showWorldDelay, swaps back to the world,
 * awaits the zoom-out and only then releases input. Input therefore stays locked, with this
 * controller as owner, for the whole time the capital is shown.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UniRx;


namespace Rendania.WorldMap.Controllers
{
    public class WorldTransitionController : WorldMB
    {

        #region Animations

        [Header("Animations")]
        [SerializeField] float zoomPos = -5;
        [SerializeField] float hideWorldDelay = 1f;
        [SerializeField] float showWorldDelay = 1f;
        #endregion

        #region Settings

        [SerializeField] GameObject worldParent;
        [SerializeField] GameObject capitalParent;
        [SerializeField] Animator transitionAnimator;

        #endregion


        void Start()
        {
            PrepareForEvents();
            EnableWorld();
        }


        void PrepareForEvents()
        {
            WorldBlackboardService.OnCapitalFieldClicked
                .Subscribe(_ => ShowCapital())
                .AddTo(this);
            WorldBlackboardService.OnCapitalClosed
                .Subscribe(_ => CloseCapital())
                .AddTo(this);
        }


        void ShowCapital()
        {
            // Forget starts the sequence without awaiting it, so the subscriber returns at once.
            ShowCapitalAsync().Forget();
        }


        async UniTask ShowCapitalAsync()
        {
            Animate();
            MB.InputService.LockInput(this);
            // The zoom is not awaited; it runs alongside the delay, and the swap happens after the
            // delay whether or not the zoom has finished.
            WorldController.CameraController.ZoomIn(GetZoomPos()).Forget();

            // The destroy token cancels the wait if this object is destroyed, so EnableCapital
            // doesn't run afterwards.
            await Tasks.DelaySec(hideWorldDelay, GetDestroyToken());

            EnableCapital();
        }


        void CloseCapital()
        {
            HideCapitalAsync().Forget();
        }


        async UniTask HideCapitalAsync()
        {
            Animate();

            await Tasks.DelaySec(showWorldDelay, GetDestroyToken());

            EnableWorld();
            await WorldController.CameraController.ZoomOut();
            MB.InputService.ReleaseInput(this);
        }


        void EnableWorld()
        {
            capitalParent.SetActive(false);
            worldParent.SetActive(true);
            // The event is raised after the objects are switched, so listeners see the world
            // already active.
            WorldBlackboardService.OnWorldEnabled.OnNext();
        }


        void EnableCapital()
        {
            worldParent.SetActive(false);
            capitalParent.SetActive(true);
            WorldBlackboardService.OnCapitalEnabled.OnNext();
        }


        void Animate()
        {
            transitionAnimator.SetTrigger("Transition");
        }


        Vector3 GetZoomPos() => new Vector3(0f, 0f, zoomPos);


        void EditorSetUp()
        {
            EnsureComponent(worldParent, out worldParent, "World", 1);
            EnsureComponent(capitalParent, out capitalParent, "Capital", 1);
            this.EnsureComponent(transitionAnimator, out transitionAnimator, "TransitionCanvas/TransitionOverlay", 0);
        }
    }
}
