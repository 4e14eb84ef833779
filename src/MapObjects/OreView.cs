/*
 * Randomizes an ore's look once at setup: a uniform scale, a small horizontal offset and, when
 * enabled, a yaw in quarter turns. All three are applied to the toRotate transform.
 */
using UnityEngine;

namespace Rendania.MapObjects
{
    public class OreView : GameMB
    {
        [SerializeField] private Transform toRotate;

        [HeaderAttribute("Randomization")] [SerializeField] bool randomRotation;
        [SerializeField] private float minScale = .9f;
        [SerializeField] private float maxScale = 1.1f;
        [SerializeField] private float minXPos = -0.1f;
        [SerializeField] private float maxXPos = 0.1f;
        [SerializeField] private float minZPos = -0.1f;
        [SerializeField] private float maxZPos = 0.1f;

        public void SetUp()
        {
            RandomizeView();
        }

        void RandomizeView()
        {
            SetRandomScale();
            SetRandomPosition();
            SetRandomRotation();
        }

        void SetRandomScale()
        {
            // The same factor on all three axes keeps proportions.
            var scale = Random.Range(minScale, maxScale);
            toRotate.localScale = new Vector3(scale, scale, scale);
        }

        void SetRandomPosition()
        {
            var xPos = Random.Range(minXPos, maxXPos);
            var zPos = Random.Range(minZPos, maxZPos);
            toRotate.localPosition = new Vector3(xPos, 0, zPos);
        }

        void SetRandomRotation()
        {
            if (!randomRotation) return;
            
            // Integer Random.Range(0, 4) yields 0 to 3, so the yaw is 0, 90, 180 or 270 degrees.
            var rot = 90 * Random.Range(0, 4);
            toRotate.localRotation = Quaternion.Euler(0, rot, 0);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(toRotate, out toRotate, "ToRotate");
        }
    }
}
