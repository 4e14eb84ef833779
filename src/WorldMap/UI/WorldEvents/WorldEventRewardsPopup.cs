/*
 * Presents the outcome of a world event decision and applies it when closed. After world loading,
 * and a one-second delay tied to the object's destroy token, it takes the first pending result
 * from the cycle's eventsToReward list. It shows the event's name, the result text for the chosen
 * decision and one slot per effect. Hiding removes that result from the pending list and applies
 * each of the decision's effects before the base popup hides.
 */
using Rendania.Controller;
using Rendania.Model.Meta;
using Rendania.Services.World;
using Rendania.Tutorial.Model;
using Rendania.View;
using Rendania.View.Cameras;
using Rendania.View.HUD;
using Rendania.View.Popups;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Rendania.View.World.HUD;

namespace Rendania.WorldMap.UI.WorldEvents
{
  public class WorldEventRewardsPopup : Rendania.View.Popups.Popup, IWorldObject, IObject
  {
    [SerializeField] private Button hideButton;
    [SerializeField] private TMP_Text header;
    [SerializeField] private TMP_Text desc;
    [SerializeField] private List<CycleEffectSlot> cycleEffectsSlots;

    private int decisionIndex;
    private WorldEventResult result;
    private Rendania.Model.WorldEventModel model;

    protected override void Start()
    {
      StartButtons();
      PrepareForEvents();

      base.Start();
    }

    private void StartButtons() => hideButton.OnClickAsObservable()
      .Subscribe(_ => Hide())
      .AddTo(this);

    private void PrepareForEvents()
    {
      this.GetWorldServices().AddLoadingCallback(
        () => SetUpAsync().Forget());
    }

    private async UniTaskVoid SetUpAsync()
    {
      await Tasks.DelaySec(1, GetDestroyToken());
      CheckForEventsToReward();
    }

    private void CheckForEventsToReward()
    {
      var toReward = MB.WorldStateService.Cycle.eventsToReward;

      // With nothing pending no popup opens; only the first queued result is shown per load, even
      // when several are waiting.
      if (toReward.Count == 0)
        return;

      Show(toReward.First());
    }

    public void Show(WorldEventResult result)
    {
      this.result = result;
      decisionIndex = result.decisionIndex;
      // result.model is looked up in settings to get the event model that the slots, the texts and
      // Hide all read.
      model = MB.Settings.GetWorldEvent(result.model);

      SetUpSlots();
      SetUpTexts();

      AnimateShow();
    }

    private void SetUpSlots()
    {
      int index = 0;

      foreach (var e in model.GetEffectsForDecision(decisionIndex))
        this.GetOrCreate(cycleEffectsSlots, index++).SetUp(e);

      this.HideRest(cycleEffectsSlots, index);
    }

    private void SetUpTexts()
    {
      header.SetText(model.displayName);
      desc.SetText(model.GetResultDescriptionForOption(decisionIndex));
    }

    public override void Hide()
    {
      // Because removal comes before the effects are applied, the result is already gone from the
      // pending list if an effect's Apply fails.
      RemoveFromRewards();
      ApplyEffects();
      base.Hide();
    }

    private void ApplyEffects()
    {
      foreach (var e in model.GetEffectsForDecision(decisionIndex))
        e.Apply();
    }

    private void RemoveFromRewards() => MB.WorldStateService.Cycle.eventsToReward.Remove(result);

    protected override GameObject GetMainParent() => content.gameObject;

    protected override void EditorSetUp()
    {
      this.EnsureComponent(hideButton, out hideButton, "Content/CancelButton");
      this.EnsureComponent(header, out header, "Content/Header");
      this.EnsureComponent(desc, out desc, "Content/Desc");
      this.EnsureArray(cycleEffectsSlots, out cycleEffectsSlots);

      base.EditorSetUp();
    }
  }
}
