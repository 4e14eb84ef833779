/*
 * Hides one Renderer during the cycle-end sequence. It sets forceRenderingOff when
 * AnimationsSequenceStartd is published and clears it on CycleEnded, so the object stays active
 * and only its drawing is suppressed.
 */
using UniRx;
using UnityEngine;

namespace Rendania.WorldMap.CycleEnd
{
    public class CycleEndRendererHider : WorldMB
    {
        [SerializeField]
        private Renderer rend;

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
            // Unlike toggling enabled, forceRenderingOff leaves the Renderer component itself
            // enabled.
            rend.forceRenderingOff = true;
        }

        private void Release()
        {
            rend.forceRenderingOff = false;
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(rend, out rend);
        }
    }
}
