/*
 * Sizes a plate rect to its TMP text and hides it when IsNone holds for the text, in edit mode
 * too. SetText stores the text and calls AdjustToText, which shows or hides toResize. When active
 * is true, it also sets the width to the preferred width plus offset, capped by maxWidth.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View
{
[ExecuteInEditMode]
public class TextPlate : MB
{
    [Header("Settings")]
    public bool active = true;
    public float offset = 25f;
    public float maxWidth = 65f;

    [SerializeField] RectTransform toResize;
    [SerializeField] TMP_Text textMesh;

    [NonSerialized, Header("Editor Preview")]
    bool updateInEditor;

    public void SetText(string text)
    {
        textMesh.text = text;
        AdjustToText();
    }

    public void SetText(string text, float maxWidth)
    {
        // The new maxWidth stays in effect for later SetText calls.
        this.maxWidth = maxWidth;
        SetText(text);
    }

    public void SetColor(Color color)
    {
        textMesh.color = color;
    }

    void AdjustToText()
    {
        if (textMesh.text.IsNone())
        {
            toResize.SetActive(false);
        }
        else
        {
            AdjustWidth();
            toResize.SetActive(true);
        }
    }

    void AdjustWidth()
    {
        // With active false, the plate is still shown or hidden but keeps its width.
        if (!active) return;
        toResize.SetWidth(GetWidth());
        // SetLeft and SetRight get offset/2 each, matching the offset that GetWidth adds.
        textMesh.rectTransform.SetLeft(offset / 2);
        textMesh.rectTransform.SetRight(offset / 2);
    }

    float GetWidth()
    {
        var preferred = textMesh.GetPreferredValues();
        // Preferred 50 with offset 25 gives 75, capped to 65 by the default maxWidth; a maxWidth
        // of zero or less means no cap.
        return maxWidth <= 0 ? preferred.x + offset : Mathf.Min(maxWidth, preferred.x + offset);
    }


    void EditorSetUp()
    {
        EnsureComponent(toResize, out toResize);
        EnsureComponent(textMesh, out textMesh, "Text");
    }

    void EditorResetRect()
    {
        if (textMesh != null)
        {
            textMesh.GetRectTransform().SetAnchor(AnchorPresets.FullStrech);
            textMesh.GetRectTransform().SetLeft(0);
            textMesh.GetRectTransform().SetRight(0);
            textMesh.GetRectTransform().SetTop(0);
            textMesh.GetRectTransform().SetBottom(0);
            textMesh.textWrappingMode = TextWrappingModes.NoWrap;
            SetAsDirty(textMesh.gameObject);
        }

        if (toResize != null)
        {
            // Height is read before the anchor and pivot change so it can be set back afterwards.
            var horizontalPlaceHeight = toResize.rect.height;
            toResize.SetAnchor(AnchorPresets.BottonCenter);
            toResize.SetPivot(AnchorPresets.MiddleCenter);
            toResize.SetHeight(horizontalPlaceHeight);

            if (textMesh != null)
            {
                AdjustToText();
            }

            SetAsDirty(toResize.gameObject);
        }
    }

    void Reset()
    {
        EditorSetUp();
    }
}
}
