/*
 * Shows a production building's state: a no-workers icon, an idle icon, an animator bool named
 * Production and a looped 3D sound. The idle icon and the production flag both remember their last
 * value, so repeated calls with the same value do nothing. The sound is started with
 * ShouldStopProductionSound as its stop condition, which turns true once the view is destroyed or
 * production is off.
 */
using DG.Tweening;
using Rendania.Model.Sound;
using UnityEngine;

namespace Rendania.Buildings {
    
    public abstract class ProductionBuildingView : BuildingView {

        [SerializeField] private SoundRef productonLoopSound;

        [SerializeField] protected GameObject noWorkersIcon;
        [SerializeField] private GameObject idleIcon;
        [SerializeField] protected Animator animator;

        /// <summary>
        /// Guards ShowProduction, so the animator bool and the looped sound start once per
        /// production run.
        /// </summary>
        private bool isProducing;
        /// <summary>
        /// Starts false, so a first ShowIdleStatus(false) returns early and leaves the icon as it
        /// is.
        /// </summary>
        private bool lastIdleStatus;

        public void ShowWorkers(bool isActive) {
            // The icon is optional, and SetActive runs only on a real change.
            if (noWorkersIcon && noWorkersIcon.activeSelf != isActive) {
                noWorkersIcon.SetActive(isActive);
            }
        }

        public void ShowIdleStatus(bool isIdle) {
            if (lastIdleStatus == isIdle) {
                return;
            }
            idleIcon.SetActive(isIdle);
            // RebuildIcons follows every change of the idle icon's visibility.
            RebuildIcons();
            lastIdleStatus = isIdle;
        }
        
        public void ShowProduction() {
            if (isProducing) {
                return;
            }
            isProducing = true;
            SetAnimatorBool("Production", true);
            PlayProductionSound();
        }

        public void StopProduction() {
            // Returns early when already stopped or after the view is destroyed.
            if (!isProducing || Destroyed) {
                return;
            }
            isProducing = false;
            SetAnimatorBool("Production", false);
        }
        
        private void SetAnimatorBool(string animName, bool flag) {
            // The animator is optional.
            if (animator == null) {
                return;
            }
            animator.SetBool(animName, flag);
        }

        public void UpdateProduction(bool isOn) {
            if (isOn) {
                ShowProduction();
            } else {
                StopProduction();
            }
        }

        public void PlayProductionSound() {
            // productonLoopSound may be unassigned, and the null-conditional then passes null as
            // the sound.
            MB
                .SoundsManager
                .Play3DLoopedSoundEffect(productonLoopSound?.GetNext(), Position, ShouldStopProductionSound);
        }

        private bool ShouldStopProductionSound() {
            return Destroyed || !isProducing;
        }


        private void EditorSetEntrence1() {
            // Places the entrance anchor at x 0.5 and moves the icon one unit back on z, marking
            // both as dirty. The other two variants differ only in x, at 1.5 and 2.5.
            entranceIcon.transform.parent.localPosition = new Vector3(0.5f, 0f, 0.5f);
            SetAsDirty(entranceIcon);
            entranceIcon.transform.localPosition = new Vector3(0f, 0f, -1f);
            SetAsDirty(entranceIcon.transform.parent);
        }

        private void EditorSetEntrence2() {
            entranceIcon.transform.parent.localPosition = new Vector3(1.5f, 0f, 0.5f);
            SetAsDirty(entranceIcon);
            entranceIcon.transform.localPosition = new Vector3(0f, 0f, -1f);
            SetAsDirty(entranceIcon.transform.parent);
        }

        private void EditorSetEntrence3() {
            entranceIcon.transform.parent.localPosition = new Vector3(2.5f, 0f, 0.5f);
            SetAsDirty(entranceIcon);
            entranceIcon.transform.localPosition = new Vector3(0f, 0f, -1f);
            SetAsDirty(entranceIcon.transform.parent);
        }

        public override void EditorSetUp() {
            base.EditorSetUp();
            // Finds the animator and the two icons, the icons by their paths under ToRotate/UI.
            this.EnsureComponent(out animator);
            this.EnsureComponent(ref noWorkersIcon, "ToRotate/UI/NoWorkersIcon");
            this.EnsureComponent(ref idleIcon, "ToRotate/UI/IdleIcon");
        }
    }
}
