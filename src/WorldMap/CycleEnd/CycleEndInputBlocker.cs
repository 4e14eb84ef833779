/*
 * Shows a blending Image over the map from the start of the cycle-end animation sequence until the
 * cycle has ended. It reacts to AnimationsSequenceStartd and CycleEnded on the shared phase
 * stream.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.CycleEnd
{
    public class CycleEndInputBlocker : WorldMB
    {
        [SerializeField]
        private Image blend;

        private void Start()
        {
            PrepareForEvents();
        }

        private void PrepareForEvents()
        {
            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.AnimationsSequenceStartd)
                .Subscribe(_ => Lock())
                .AddTo(this);

            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.CycleEnded)
                .Subscribe(_ => Release())
                .AddTo(this);
        }


        private void Lock()
        {
            blend.enabled = true;
        }

        private void Release()
        {
            blend.enabled = false;
        }

        /// <summary>
        /// Leaves the Image disabled, so it stays hidden until the first Lock.
        /// </summary>
        private void EditorSetUp()
        {
            this.EnsureComponent(blend, out blend);
            blend.enabled = false;
        }
    }
}
