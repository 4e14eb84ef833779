/*
 * One clickable choice row. SetUp stores the choice and callback, writes the choice text and sets
 * the row height to the text's preferred height. A click hands the stored choice back to the
 * callback. The button listener is added once in Start, so later SetUp calls only swap the model
 * and callback.
 */
using System;
using Rendania.Model.Narration;
using Rendania.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Narration.UI {
public class ChoiceSlot : WorldMB, ISlot {

    [SerializeField]
    private TMP_Text text;
    [SerializeField]
    private Button button;

    private ChoiceModel model;
    private Action<ChoiceModel> callback;

    private void Start() {
        StartButton();
    }

    private void StartButton()
        => button.AddCallback(OnClick);

    public void SetUp(ChoiceModel model, Action<ChoiceModel> callback) {
        this.model = model;
        this.callback = callback;
        Activate();
        SetUpText();
    }

    private void SetUpText() {
        text.SetText(model.GetText());
        text.RecalculateClipping();
        text.RecalculateMasking();
        // The mesh is forced to update so that preferredHeight reflects the new text when
        // GetTextSize reads it.
        text.ForceMeshUpdate();
        RectTransform.sizeDelta = GetTextSize();
    }

    private void OnClick()
        => callback(model);
    
    /// <summary>
    /// Width is kept from the current rect; only the height follows the text.
    /// </summary>
    public Vector2 GetTextSize()
        => new Vector2(RectTransform.sizeDelta.x, text.preferredHeight);

    #region Editor
    private void EditorSetUp() {
        EnsureComponent(text, out text, "Label");
        EnsureComponent(button, out button, "Button");
    }
    #endregion
}
}
