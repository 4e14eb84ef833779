/*
 * Sets the text's RectTransform width to its preferred width plus padding, at least minWidth, also
 * in edit mode. Update rebuilds only when the text or padding changed, a refresh was forced, or
 * forceEditorUpdate is on outside play mode.
 */
using TMPro;
using UnityEngine;

namespace Rendania.View
{
[ExecuteInEditMode]
public class HorizontalTextSizer : BaseTextSizer
{
    [Header("Refs")]
    [SerializeField] TMP_Text text;

    [Header("Settings")]
    [SerializeField] bool active;
    [SerializeField] bool forceEditorUpdate;
    [SerializeField] float minWidth;
    public float padding;

    string lastText;
    bool forceRefresh;
    float lastPadding;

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
        // Preferred 80 and padding 20 give 100, raised to 120 if minWidth is 120.
        var width = Mathf.Max(minWidth, text.preferredWidth + padding);

        text.rectTransform.SetWidth(width);

        lastText = text.text;
        lastPadding = padding;
        forceRefresh = false;
    }

    public override void ForceRebuild()
    {
        // If active is false, the flag stays set and the rebuild runs once active becomes true.
        forceRefresh = true;
        Update();
    }

    void EditorSetUp()
    {
        EnsureComponent(text, out text);
        text.enableAutoSizing = false;
        text.textWrappingMode = TextWrappingModes.NoWrap;
        
        SetAsDirty();
    }
}
}
