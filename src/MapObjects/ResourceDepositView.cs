/*
 * Shows a resource deposit on the map. It applies a random scale, offset and quarter-turn yaw to
 * toRotate, centres the UI anchor on the model's footprint, and ties visibility to availability. A
 * counter of active gatherers starts a looped 3D gathering sound when the first gatherer begins.
 * The loop's stop condition turns true once the count reaches zero or the object is destroyed.
 */
using System;
using Rendania.Model;
using UnityEngine;

namespace Rendania.MapObjects
{
    public class ResourceDepositView : GameMB
    {
        [SerializeField] private Transform toRotate;
        [SerializeField] private Transform uiParent;

        [HeaderAttribute("Randomization")] [SerializeField] bool randomRotation;
        [SerializeField] private float minScale = .9f;
        [SerializeField] private float maxScale = 1.1f;
        [SerializeField] private float minXPos = -0.1f;
        [SerializeField] private float maxXPos = 0.1f;
        [SerializeField] private float minZPos = -0.1f;
        [SerializeField] private float maxZPos = 0.1f;

        public Transform UIParent => uiParent;

        private int gatherers;
        private ResourceDepositModel model;

        public void SetUp(ResourceDepositModel model, bool isAvailable)
        {
            this.model = model;

            RandomizeView();
            CenterUI();
            ShowAvailable(isAvailable);
        }

        void CenterUI()
        {
            // Footprint centre one unit up: a 2×3 deposit puts the UI at (1, 1, 1.5).
            uiParent.localPosition = new Vector3(model.size.x / 2f, 1, model.size.y / 2f);
        }

        void RandomizeView()
        {
            SetRandomScale();
            SetRandomPosition();
            SetRandomRotation();
        }

        void SetRandomScale()
        {
            var scale = UnityEngine.Random.Range(minScale, maxScale);
            toRotate.localScale = new Vector3(scale, scale, scale);
        }

        void SetRandomPosition()
        {
            var xPos = UnityEngine.Random.Range(minXPos, maxXPos);
            var zPos = UnityEngine.Random.Range(minZPos, maxZPos);
            toRotate.localPosition = new Vector3(xPos, 0, zPos);
        }

        void SetRandomRotation()
        {
            if (!randomRotation) return;

            // Integer Random.Range(0, 4) gives 0 to 3, so the yaw is a multiple of 90 degrees.
            var rot = 90 * UnityEngine.Random.Range(0, 4);
            toRotate.localRotation = Quaternion.Euler(0, rot, 0);
        }

        public void ShowGatheringStarted()
        {
            gatherers++;
            // Only the step from 0 to 1 starts the loop, so extra gatherers do not start extra
            // loops.
            if (gatherers == 1)
                MB.SoundsManager.Play3DLoopedSoundEffect(
                    Sounds.GetGatheringNaturalResourceSound(model.GoodName),
                    Position,
                    ShouldStopGatheringLoop);
        }

        public void ShowGatheringStopped()
        {
            // After destruction the counter is no longer touched; the stop condition already
            // returns true.
            if (Destroyed) return;

            gatherers--;
        }

        /// <summary>
        /// Given to the looped sound as its stop condition.
        /// </summary>
        bool ShouldStopGatheringLoop() => Destroyed || gatherers <= 0;

        public void Show() => toRotate.SetActive(true);
        public void Hide() => toRotate.SetActive(false);
        /// <summary>
        /// Hides the whole visual for deposits that are not yet available.
        /// </summary>
        public void ShowAvailable(bool isAvailable) => toRotate.SetActive(isAvailable);

        private void EditorSetUp()
        {
            this.EnsureComponent(toRotate, out toRotate, "ToRotate");
            this.EnsureComponent(uiParent, out uiParent, "UI");
        }
    }
}
