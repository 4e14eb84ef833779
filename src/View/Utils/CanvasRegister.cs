/*
 * Publishes the serialized canvas to BlackboardService.MainCanvas while enabled; on disable it
 * clears that slot only if it still holds this canvas, so a later registrant stays intact.
 */
using UnityEngine;

namespace Rendania.View.Utils
{
    public class CanvasRegister : MB
    {
        [SerializeField] private Canvas canvas;

        private void OnEnable()
        {
            BlackboardService.MainCanvas.Value = canvas;
        }

        private void OnDisable()
        {
            if (BlackboardService.MainCanvas.Value == canvas)
            {
                BlackboardService.MainCanvas.Value = null;
            }
        }

        private void Reset()
        {
            this.EnsureComponent(canvas, out canvas);
        }
    }
}
