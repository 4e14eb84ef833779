// Stand-in for the engine's UI layout and canvas parts: Canvas, CanvasGroup and RenderMode
// (UnityEngine); CanvasScaler, GraphicRaycaster, Mask, RectMask2D, the layout groups,
// LayoutElement, ContentSizeFitter, AspectRatioFitter and LayoutRebuilder (UnityEngine.UI).
// Nothing is drawn; a rebuild stacks the children of a horizontal or vertical group.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }

    /// <summary>Lets the event system find its canvas's graphics under the pointer (EventSystem.IsPointerOverGameObject).</summary>
    public class GraphicRaycaster : UIBehaviour { }

    public class Mask : UIBehaviour { }

    public class RectMask2D : UIBehaviour { }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
    }

    /// <summary>Base of the layout groups: the padding, and the children it places.</summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();

        /// <summary>The active children that take part in the layout.</summary>
        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                for (int i = 0; i < transform.childCount; i++)
                {
                    var child = transform.GetChild(i) as RectTransform;
                    if (child == null || !child.gameObject.activeInHierarchy) continue;
                    var element = child.GetComponent<LayoutElement>();
                    if (element != null && element.enabled && element.ignoreLayout) continue;
                    list.Add(child);
                }
                return list;
            }
        }

        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }

        /// <summary>Places the children one after another along the axis, from the padding, spacing apart.</summary>
        protected void Stack(bool vertical)
        {
            float pos = vertical ? m_Padding.top : m_Padding.left;
            foreach (var child in rectChildren)
            {
                Vector2 size = child.rect.size;
                Vector2 p = child.anchoredPosition;
                if (vertical) p.y = -pos; else p.x = pos;
                child.anchoredPosition = p;
                pos += (vertical ? size.y : size.x) + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayoutHorizontal() => Stack(false);
        public override void SetLayoutVertical() { }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayoutHorizontal() { }
        public override void SetLayoutVertical() => Stack(true);
    }

    public class ContentSizeFitter : UIBehaviour { }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio { get; set; } = 1f;
    }

    public static class LayoutRebuilder
    {
        /// <summary>Lays out the groups under the rect at once, the innermost first.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            for (int i = 0; i < layoutRoot.childCount; i++)
            {
                if (layoutRoot.GetChild(i) is RectTransform child)
                    ForceRebuildLayoutImmediate(child);
            }
            foreach (var group in layoutRoot.GetComponents<LayoutGroup>())
            {
                if (!group.isActiveAndEnabled) continue;
                group.SetLayoutHorizontal();
                group.SetLayoutVertical();
            }
        }

        /// <summary>There is no canvas update to wait for: the rebuild happens now.</summary>
        public static void MarkLayoutForRebuild(RectTransform rect) => ForceRebuildLayoutImmediate(rect);
    }
}
