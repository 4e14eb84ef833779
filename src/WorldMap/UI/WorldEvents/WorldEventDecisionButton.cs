/*
 * Shows one decision option of a world event as a button. SetUp stores the event model, the option
 * index and a callback, fills the text, and enables the button only when the model says the option
 * can be executed. Clicking sends the stored index back through the callback.
 */
using Rendania.Model.Meta;
using Rendania.Tutorial.Model;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.WorldEvents
{
  public class WorldEventDecisionButton : WorldMB
  {
    [SerializeField] private SimpleTooltipRemoteTrigger trigger;
    [SerializeField] private Button button;
    [SerializeField] private TMP_Text text;

    private Rendania.Model.WorldEventModel model;
    private int index;
    private System.Action<int> callback;

    private void Start()
    {
      StartButton();
      StartTriggers();
    }

    private void StartButton() => button.AddCallback(OnClick);
    private void StartTriggers() => trigger.SetUp(GetTooltipDesc);

    public void SetUp(Rendania.Model.WorldEventModel model, int index, System.Action<int> callback)
    {
      this.model = model;
      this.index = index;
      this.callback = callback;

      SetUpText();
      SetUpButton();

      SetActive(true);
    }

    private void SetUpText() => text.text = model.GetDescriptionForOption(index);
    private void SetUpButton() => button.interactable = model.CanExecute(index);

    private void OnClick() => callback(index);
    /// <summary>
    /// The tooltip follows the interactable state set in SetUpButton, so a disabled option explains
    /// itself with its block reason instead of its normal tooltip.
    /// </summary>
    private string GetTooltipDesc() => button.interactable ? model.GetTooltipForOption(index) : model.GetExecutionBlockReason(index);

    private void EditorSetUp()
    {
      this.EnsureComponent(button, out button);
      this.EnsureComponent(text, out text, "Text");
    }
  }
}
