using Rendania;
using UnityEngine;

public static class RectTransformExtensions
{
    public static void SetWidth(this RectTransform rect, float width)
    {
        rect.sizeDelta = new Vector2(width, rect.sizeDelta.y);
    }

    public static void SetHeight(this RectTransform rect, float height)
    {
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
    }

    /// <summary>
    /// The edge setters take the distance of that edge from its anchor, inwards, as the inspector
    /// shows it for stretched rects: SetTop(10) puts the top edge 10 below the top anchor.
    /// </summary>
    public static void SetLeft(this RectTransform rect, float left)
    {
        rect.offsetMin = new Vector2(left, rect.offsetMin.y);
    }

    public static void SetRight(this RectTransform rect, float right)
    {
        rect.offsetMax = new Vector2(-right, rect.offsetMax.y);
    }

    public static void SetTop(this RectTransform rect, float top)
    {
        rect.offsetMax = new Vector2(rect.offsetMax.x, -top);
    }

    public static void SetBottom(this RectTransform rect, float bottom)
    {
        rect.offsetMin = new Vector2(rect.offsetMin.x, bottom);
    }

    public static void SetAnchoredX(this RectTransform rect, float x)
    {
        rect.anchoredPosition = new Vector2(x, rect.anchoredPosition.y);
    }

    public static void SetAnchoredY(this RectTransform rect, float y)
    {
        rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, y);
    }

    public static void SetPivot(this RectTransform rect, AnchorPresets preset)
    {
        rect.pivot = GetPoint(preset);
    }

    /// <summary>
    /// FullStrech spreads the anchors over the whole parent; the other presets put both anchors on
    /// one point of it.
    /// </summary>
    public static void SetAnchor(this RectTransform rect, AnchorPresets preset)
    {
        var stretch = preset == AnchorPresets.FullStrech;
        rect.anchorMin = stretch ? Vector2.zero : GetPoint(preset);
        rect.anchorMax = stretch ? Vector2.one : GetPoint(preset);
    }

    /// <summary>
    /// Puts the rect's pivot at a fraction of the parent's width: 0 on its left edge, 1 on its
    /// right one.
    /// </summary>
    public static void SetNormalizedXPosition(this RectTransform rect, RectTransform parent, float normalized)
    {
        var position = rect.localPosition;
        position.x = parent.rect.xMin + parent.rect.width * normalized;
        rect.localPosition = position;
    }

    /// <summary>
    /// Moves the rect's pivot onto the given point of the target's box, then shifts it by offset.
    /// corners is reused so the call allocates nothing.
    /// </summary>
    public static void AllignTo(
        this RectTransform rect, RectTransform target, AnchorPresets allign, Vector2 offset, Vector3[] corners
    )
    {
        target.GetWorldCorners(corners);
        var point = GetPoint(allign);

        rect.position = new Vector3(
            Mathf.Lerp(corners[0].x, corners[2].x, point.x),
            Mathf.Lerp(corners[0].y, corners[2].y, point.y),
            corners[0].z);
        rect.anchoredPosition += offset;
    }

    /// <summary>
    /// Places the rect at the given point of a box of size centred on worldPosition, where the box
    /// (a text, say) shares the rect's parent, then shifts it by offset.
    /// </summary>
    public static void AllignToSharedParent(
        this RectTransform rect, Vector3 worldPosition, Vector2 size, AnchorPresets allign, Vector2 offset
    )
    {
        Vector2 centre = rect.parent.InverseTransformPoint(worldPosition);
        var position = centre + Vector2.Scale(GetPoint(allign) - new Vector2(0.5f, 0.5f), size) + offset;

        rect.localPosition = new Vector3(position.x, position.y, rect.localPosition.z);
    }

    /// <summary>
    /// Shifts the rect back inside the screen where it sticks out; a rect bigger than the screen
    /// keeps its bottom left corner on it. Screen-space positions are screen pixels.
    /// </summary>
    public static void ClampToScreen(this RectTransform rect)
    {
        var corners = new Vector3[4];
        rect.GetWorldCorners(corners);

        var shift = new Vector3(
            Mathf.Min(0f, Screen.width - corners[2].x),
            Mathf.Min(0f, Screen.height - corners[2].y));
        shift.x = Mathf.Max(shift.x, -corners[0].x);
        shift.y = Mathf.Max(shift.y, -corners[0].y);

        rect.position += shift;
    }

    /// <summary>
    /// The preset's point in a box's normalized space, (0, 0) bottom left to (1, 1) top right.
    /// </summary>
    static Vector2 GetPoint(AnchorPresets preset)
    {
        switch (preset)
        {
            case AnchorPresets.TopCenter: return new Vector2(0.5f, 1f);
            case AnchorPresets.MiddleLeft: return new Vector2(0f, 0.5f);
            case AnchorPresets.MiddleRight: return new Vector2(1f, 0.5f);
            case AnchorPresets.BottomLeft: return new Vector2(0f, 0f);
            case AnchorPresets.BottonCenter: return new Vector2(0.5f, 0f);
            default: return new Vector2(0.5f, 0.5f);
        }
    }
}
