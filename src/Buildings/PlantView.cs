/*
 * Animates one crop through the empty, planting, ready and harvesting states by setting one
 * Animator bool true and the rest false. After harvesting or withering, the object deactivates
 * itself once harvestingAnimTime passes, unless a later planting, ready or break call has marked
 * it active again. Each animation call does nothing once the object is destroyed.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Rendania.Buildings
{
    public class PlantView : MB
    {
        private const string emptyFlag = "Empty";
        private const string plantingFlag = "Planting";
        private const string harvestingFlag = "Harvesting";
        private const string readyFlag = "Ready";

        [SerializeField]
        private float harvestingAnimTime = 30f;

        [SerializeField]
        private Animator animator;

        [SerializeField]
        private Transform toRotate;

        [SerializeField]
        private bool randomRotation;

        /// <summary>
        /// Set false by harvesting and withering and true by the other animation calls.
        /// ScheduleActiveCheck reads it to decide whether to deactivate.
        /// </summary>
        private bool isActive;

        private void Start()
        {
            RandomizeView();
        }

        private void RandomizeView()
        {
            SetRandomRotation();
        }

        public void ShowPlanting()
        {
            if (Destroyed) return;
            isActive = true;
            animator.SetBool(emptyFlag, false);
            animator.SetBool(plantingFlag, true);
            animator.SetBool(readyFlag, false);
            animator.SetBool(harvestingFlag, false);
        }

        public void PlantingBreaked()
        {
            if (Destroyed) return;
            isActive = true;
            animator.SetBool(emptyFlag, true);
            animator.SetBool(plantingFlag, false);
            animator.SetBool(readyFlag, false);
            animator.SetBool(harvestingFlag, false);
        }

        public void ShowHarvesting()
        {
            if (Destroyed) return;
            isActive = false;
            animator.SetBool(emptyFlag, false);
            animator.SetBool(plantingFlag, false);
            animator.SetBool(readyFlag, false);
            animator.SetBool(harvestingFlag, true);
            ScheduleActiveCheck().Forget();
        }

        public void HarvestingBreaked()
        {
            if (Destroyed) return;
            isActive = true;
            animator.SetBool(emptyFlag, false);
            animator.SetBool(plantingFlag, false);
            animator.SetBool(readyFlag, true);
            animator.SetBool(harvestingFlag, false);
        }


        public void ShowPlantReady()
        {
            if (Destroyed) return;
            isActive = true;
            ShowPlantReadyAsync().Forget();
        }


        /// <summary>
        /// Waits a random 0 to 1 seconds on the destroy token before switching to ready, which
        /// staggers neighbouring plants.
        /// </summary>
        private async UniTaskVoid ShowPlantReadyAsync()
        {

            await Tasks.DelaySec(RNG.Float(0f,1f), GetDestroyToken(),true);
            animator.SetBool(emptyFlag, false);
            animator.SetBool(plantingFlag, false);
            animator.SetBool(readyFlag, true);
            animator.SetBool(harvestingFlag, false);
        }


        public void ShowWithering()
        {
            if (Destroyed) return;
            isActive = false;
            animator.SetBool(emptyFlag, true);
            animator.SetBool(plantingFlag, false);
            animator.SetBool(readyFlag, false);
            animator.SetBool(harvestingFlag, false);
            ScheduleActiveCheck().Forget();
        }

        /// <summary>
        /// Example: with the default 30, a plant that is harvested and not replanted within 30
        /// seconds is deactivated, while a ShowPlanting call before then keeps it visible.
        /// </summary>
        private async UniTaskVoid ScheduleActiveCheck()
        {
            await Tasks.DelaySec(harvestingAnimTime, GetDestroyToken());
            if (!isActive) SetActive(false);
        }

        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so the Y rotation is 0, 90, 180
        /// or 270 degrees while X and Z keep their current angles.
        /// </summary>
        private void SetRandomRotation()
        {
            if (!randomRotation) return;
            var rotation = 90 * Random.Range(0, 4);
            toRotate.localRotation = Quaternion.Euler(toRotate.localRotation.eulerAngles.x, rotation, toRotate.localRotation.eulerAngles.z);
        }

        public void EditorSetUp()
        {
            EnsureComponent(animator, out animator);
            EnsureComponent(toRotate, out toRotate, "ToRotate");
        }
    }
}
