/*
 * Clears the mesh, so this Graphic draws nothing but can still receive UI raycasts.
 */
using UnityEngine.UI;

namespace Rendania.View.Utils
{
    [UnityEngine.RequireComponent(typeof(UnityEngine.CanvasRenderer))]
    public class ClickArea : Graphic
    {
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
