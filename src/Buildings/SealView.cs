/*
 * View for a seal building. It handles the plan overlay, one SealKitView per kit, the closed and
 * closing animations, and a beam turned toward the current world map field. It also plays a looped
 * sound and a delayed closing sound. SetUp binds only the first seal it receives and starts the
 * loop once the game is ready. The loop stops when the view is destroyed or the seal is complete.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Buildings.UI;
using Rendania.Model.Sound;
using UnityEngine;

namespace Rendania.Buildings
{
    public class SealView : BuildingView
    {
        [SerializeField]
        Animator animator;
        [SerializeField]
        Transform citadelBeamToRotate;
        [SerializeField]
        SimplePlanOverlay planOverlay;
        [SerializeField]
        SealKitView[] kits;

        [Header("Sounds")]
        [SerializeField]
        SoundRef loopSound;
        [SerializeField]
        SoundRef sealClosingSound;
        [SerializeField]
        float sealClosingSoundDelay = 1f;

        Seal seal;

        public void SetUp(Seal seal)
        {
            if (this.seal != null)
                return;
            this.seal = seal;
            this.CallWhenGameReady(PlayBackgroundLoop);
        }

        public void ShowPlacingStarted(Seal seal)
        {
            planOverlay.Show(seal);
        }

        public void ShowPlaced()
        {
            planOverlay.Hide();
        }

        /// <summary>
        /// Kit views are paired by index with seal.state.kits, so there must be at least as many
        /// views as kits. HideRest handles the views from index i onward.
        /// </summary>
        public void ShowKits(Seal seal)
        {
            int i = 0;
            foreach (var kitState in seal.state.kits)
                kits[i++].SetUp(kitState, seal.GetModelFor(kitState));
            HideRest(kits, i);
        }

        public void ShowCompleted(bool isCompleted)
        {
            animator.SetBool("IsClosed", isCompleted);
        }

        /// <summary>
        /// Triggers the close animation, turns the beam toward the current world map field, and
        /// starts the delayed closing sound without awaiting it.
        /// </summary>
        public void ShowClosing(Seal seal)
        {
            animator.SetTrigger("Close");
            RotateBeam(GameMB.StateService.Conditions.worldMapField);
            PlayClosingSound(seal).Forget();
        }

        public void PlayBackgroundLoop()
        {
            // If loopSound is null, null is passed on as the clip.
            MB.SoundsManager.Play3DLoopedSoundEffect(loopSound?.GetNext(), seal.Center, ShouldStopLoopSound);
        }

        bool ShouldStopLoopSound()
        {
            return Destroyed || seal.IsSealCompleted();
        }

        /// <summary>
        /// Converts the cubic field coordinate to a world position. The beam is then turned with
        /// LookAt2D using the citadel at the origin, that position and a 180 degree argument.
        /// </summary>
        void RotateBeam(Vector3Int currentField)
        {
            var target = Rendania.WorldMap.WorldMapUtils.CubicToWorld(currentField);
            Vector2 worldPos = new Vector2(target.x, target.y);
            Vector2 citadelPos = new Vector2(0, 0);
            citadelBeamToRotate.transform.LookAt2D(citadelPos, worldPos, 180f);
        }

        /// <summary>
        /// The delay uses the destroy token, so destroying the view before the delay ends cancels
        /// the sound.
        /// </summary>
        async UniTaskVoid PlayClosingSound(Seal seal)
        {
            await Tasks.DelaySec(sealClosingSoundDelay, GetDestroyToken());
            MB.SoundsManager.Play3DSoundEffect(sealClosingSound?.GetNext(), seal.Center);
        }

        public override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(planOverlay, out planOverlay);
            this.EnsureComponent(animator, out animator, "ToRotate/Content/Seal Prison");
            this.EnsureComponent(citadelBeamToRotate, out citadelBeamToRotate,
                "ToRotate/Content/Seal Prison/Hearths Container/Citadel Beam To Rotate");
            this.EnsureArray(kits, out kits);
        }
    }
}
