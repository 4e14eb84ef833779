/*
 * Sets up how a spring looks on the map. SetUp stores the model, gives the toRotate transform a
 * random scale, a small sideways offset and an optional quarter-turn, and places the UI anchor at
 * the centre of the model's footprint. It then shows or hides the visual by availability. Show,
 * Hide and ShowAvailable switch only the toRotate object, not this component's own object.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.MapObjects {
    public class SpringView : GameMB {
        [SerializeField] private Transform toRotate;
        [SerializeField] private Transform uiParent;

        /// <summary>
        /// Uniform scale is drawn between these bounds. The offset ranges below shift toRotate on x
        /// and z, and y stays at zero.
        /// </summary>
        [SerializeField] private float minScale = 0.9f;
        [SerializeField] private float maxScale = 1.1f;
        [SerializeField] private float minXPos = -0.1f;
        [SerializeField] private float maxXPos = 0.1f;
        [SerializeField] private float minZPos = -0.1f;
        [SerializeField] private float maxZPos = 0.1f;
        [Header("Randomization")]
        [SerializeField] private bool randomRotation;

        private SpringModel model;

        public Transform UIParent => uiParent;

        public void SetUp(SpringModel model, bool isAvailable) {
            // Has to be stored first, because CenterUI reads model.size.
            this.model = model;
            RandomizeView();
            CenterUI();
            ShowAvailable(isAvailable);
        }

        private void CenterUI() {
            // Half of each footprint side, one unit up: a size of (3, 2) puts the UI at (1.5, 1,
            // 1). The size's y component maps to the z axis.
            uiParent.localPosition = new Vector3(model.size.x / 2f, 1f, model.size.y / 2f);
        }

        private void RandomizeView() {
            SetRandomScale();
            SetRandomPosition();
            SetRandomRotation();
        }

        private void SetRandomScale() {
            float scale = Random.Range(minScale, maxScale);
            toRotate.localScale = new Vector3(scale, scale, scale);
        }

        private void SetRandomPosition() {
            float x = Random.Range(minXPos, maxXPos);
            float z = Random.Range(minZPos, maxZPos);
            toRotate.localPosition = new Vector3(x, 0f, z);
        }

        private void SetRandomRotation() {
            if (!randomRotation) {
                return;
            }

            // The int overload of Random.Range excludes its upper bound, so this picks 0, 90, 180
            // or 270 degrees.
            float yRotation = 90f * Random.Range(0, 4);
            toRotate.localRotation = Quaternion.Euler(0f, yRotation, 0f);
        }

        public void Show() {
            toRotate.SetActive(true);
        }

        public void Hide() {
            toRotate.SetActive(false);
        }

        public void ShowAvailable(bool isAvailable) {
            toRotate.SetActive(isAvailable);
        }

        #region Editor Setup

        private void EditorSetUp() {
            this.EnsureComponent(toRotate, out toRotate, "ToRotate");
            this.EnsureComponent(uiParent, out uiParent, "UI");
        }

        #endregion
    }
}
