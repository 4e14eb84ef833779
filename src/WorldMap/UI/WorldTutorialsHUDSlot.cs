/*
 * One entry of the tutorials HUD. SetUp labels it from a tutorial config and enables the button
 * only when the config has no required meta reward or that reward is unlocked. It marks the entry
 * if the tutorial was ever finished, then activates it. The locked tooltip is enabled only while
 * the button is disabled. Clicking asks for confirmation in a decision popup and starts the
 * tutorial only when the player confirms.
 */
using QFSW.QC.Actions;
using UniRx;
using Rendania.Model.Configs;
using Rendania.Services;
using Rendania.Tutorial.Model;
using Rendania.View;
using Rendania.View.HUD;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
  public class WorldTutorialsHUDSlot : WorldMB
  {
    [SerializeField] private TMP_Text label;
    [SerializeField] private Button button;
    [SerializeField] private GameObject completedMarker;
    [SerializeField] private SimpleTooltipRemoteTrigger trigger;

    private TutorialGameConfig config;

    private void Start()
    {
      StartTriggers();
      StartButtons();
    }

    private void StartTriggers() => trigger.SetUp(GetTooltipDesc);
    private void StartButtons() => button.AddCallback(OnClick);

    public void SetUp(TutorialGameConfig config)
    {
      this.config = config;
      SetUpLabel();
      SetUpButton();
      SetUpMarker();
      // Must follow SetUpButton, because it reads the interactable state that SetUpButton has just
      // set.
      SetUpTrigger();

      Activate();
    }

    private void SetUpTrigger() => trigger.enabled = !button.interactable;
    private void SetUpLabel() => label.SetText(config.displayName);
    private void SetUpButton() => button.interactable = ShouldBeInteractable();
    /// <summary>
    /// A null requirement means the slot is always available; otherwise the meta conditions service
    /// decides.
    /// </summary>
    private bool ShouldBeInteractable() => config.requiredMetaReward == null || MB.MetaConditionsService.IsUnlocked(config.requiredMetaReward);
    private void SetUpMarker() => completedMarker.SetActive(IsCompleted());
    private bool IsCompleted() => MB.TutorialService.WasEverFinished(config);

    private void OnClick() => TryStartTutorial().Forget();

    private async UniTaskVoid TryStartTutorial()
    {
      // The header reuses the skip-tutorial popup text, while the description names this tutorial.
      bool confirmed = await GetDecisionPopup().Show(
        GetText("MenuUI_SkipTutorial_PopupHeader"), 
        GetText("WorldUI_WorldTutorialsHUD_DecisionPopup_Desc", config.displayName));

      if (confirmed)
        WorldTutorialService.StartTutorial(config);
    }

    private string GetTooltipDesc() => config.lockedTooltip.Text;

    private void EditorSetUp()
    {
      this.EnsureComponent(button, out button);
      this.EnsureComponent(trigger, out trigger);
      this.EnsureComponent(label, out label, "Label");

      EnsureComponent(completedMarker, out completedMarker, "Completed Marker");
    }
  }
}
