/*
 * Each time it is enabled, assigns the configured sorting layer name to the canvas, overriding
 * whatever layer the canvas was given.
 */
using UnityEngine;

namespace Rendania.View.Utils
{
    public class TMPCanvasOrderFixer : MB
    {
        [SerializeField] private Canvas canvas;
        [SerializeField] private string layer = "HUDTooltips";

        private void OnEnable()
        {
            canvas.sortingLayerName = layer;
        }

        private void Reset()
        {
            this.EnsureComponent(canvas, out canvas);
        }
    }
}
