/*
 * Widens a particle system's emission shape on screens wider than 1.7777778 (16:9). Start records
 * the shape scale once, then each emission of the Resolution preference rescales only x from that
 * stored value, so repeated changes never compound and the shape never shrinks below its original
 * width.
 */
using UniRx;
using UnityEngine;

namespace Rendania.View.Utils
{
    public class ScreenParticleScaler : MB
    {
        [SerializeField] private ParticleSystem particle;

        private Vector3 initialScale;

        private void Start()
        {
            SaveInitialScale();

            ClientPrefsService.Resolution.Subscribe(AdjustScale).AddTo(this);
        }

        private void SaveInitialScale()
        {
            var shapeModule = particle.shape;
            initialScale = shapeModule.scale;
        }

        private void AdjustScale(Resolution res)
        {
            var shapeModule = particle.shape;
            shapeModule.scale = new Vector3(initialScale.x * GetRatio(res), initialScale.y, initialScale.z);
        }

        private float GetRatio(Resolution res)
        {
            // 2560x1080 gives 2.370 / 1.778 ≈ 1.33; 1920x1080 or any narrower ratio clamps to 1.
            return Mathf.Max(1, (float)res.width / res.height / 1.7777778f);
        }

        private void Reset()
        {
            this.EnsureComponent(particle, out particle);
        }

        private void Test(int width, int height)
        {
            AdjustScale(new Resolution
            {
                width = width,
                height = height
            });
        }
    }
}
