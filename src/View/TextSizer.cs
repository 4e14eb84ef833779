using TMPro;
using UnityEngine;

namespace Rendania.View
{
/// <summary>
/// Vertical counterpart of HorizontalTextSizer: keeps the text rect as tall as its text plus
/// padding.y; padding.x is not used by this vertical sizer.
/// </summary>
[ExecuteInEditMode]
public class TextSizer : BaseTextSizer
{
    [Header("Refs")]
    [SerializeField] TMP_Text text;

    [Header("Settings")]
    [SerializeField] bool active = true;
    [SerializeField] bool forceEditorUpdate;
    [SerializeField] float minHeight;
    public Vector2 padding;

    string lastText;
    bool forceRefresh;
    Vector2 lastPadding;

    /// <summary>
    /// Rechecks every frame; an unchanged text and padding costs only compares.
    /// </summary>
    protected virtual void Update()
    {
        if (!active) return;
        if (ShouldRebuild()) Rebuild();
    }

    bool ShouldRebuild()
    {
        if (!text) return false;
        if (forceEditorUpdate && !Application.isPlaying) return true;
        if (forceRefresh) return true;
        if (text.text != lastText) return true;
        if (lastPadding != padding) return true;
        return false;
    }

    void Rebuild()
    {
        var height = Mathf.Max(minHeight, text.preferredHeight + padding.y);

        text.rectTransform.SetHeight(height);

        lastText = text.text;
        lastPadding = padding;
        forceRefresh = false;
    }

    /// <summary>
    /// Rebuilds at once, so the new height can be read in the same frame.
    /// </summary>
    public void Refresh()
    {
        forceRefresh = true;
        Update();
    }

    public override void ForceRebuild() => Refresh();
}
}
