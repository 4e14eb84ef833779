/*
 * Runs the consumption popup, where the player allows or forbids raw foods and needs for each
 * revealed race. Every Show rebuilds all sections from the current service state, forces the
 * layouts to rebuild, then plays or skips the show animation. Child slots report clicks through
 * the callbacks passed in here. Those handlers write permissions to the needs service and redraw
 * only the sections the change affects. When consumption control becomes blocked, every permission
 * is set back to allowed, and an open popup is redrawn without animation.
 */
using Rendania.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.Consumption
{
  public class ConsumptionPopup : Popup
  {

    [SerializeField] Button hideButton;
    [SerializeField] MasterToggle rawFoodMasterToggle;
    [SerializeField] TMP_Text lockedText;
    [SerializeField] LayoutGroup[] layouts;
    [SerializeField] List<RawFoodToggle> rawFoodToggles;
    [SerializeField] List<RaceConsumptionSlot> racesSlots;
    [SerializeField] List<NeedCategorySlot> categoriesSlots;

    protected override void Start ()
    {
      base.Start();
      StartButtons();
      PrepareForEvents();
    }

    void StartButtons () => hideButton.OnClickAsObservable().Subscribe(Hide).AddTo(this);

    void PrepareForEvents ()
    {
      GameMB.GameBlackboardService.ConsumptionPopupRequested
        .Subscribe(Show).AddTo(this);

      // This is subscribed before the redraw below, so an open popup is redrawn after the
      // permissions have been reset.
      GameMB.GameBlackboardService.OnConsumptionControlBlocked
        .Where(blocked => blocked)
        .Subscribe(ResetAll).AddTo(this);

      GameMB.GameBlackboardService.OnConsumptionControlBlocked
        .Where(blocked => blocked && IsShown())
        .Subscribe(_ => Show(false)).AddTo(this);
    }

    void Show (bool playShowAnim)
    {
      SetUpMasterToggle();
      SetUpCategoriesSlots();
      SetUpRawFoodToggles();
      SetUpRacesSlots();
      SetUpLockedText();

      RebuildLayouts();

      AnimateShow(playShowAnim);
    }

    void SetUpCategoriesSlots ()
    {
      int usedSlots = 0;

      foreach (var category in GetCategoriesToShow())
      {
        var slot = this.GetOrCreate(categoriesSlots, usedSlots++);
        slot.SetUp(category, OnNeedMasterToggleClicked);
      }

      this.HideRest(categoriesSlots, usedSlots);
    }

    /// <summary>
    /// Yields the distinct categories of all needs, minus house-based ones, in order of first
    /// appearance in Settings.Needs. The query is lazy, so each enumeration reads the settings
    /// again, and race slots keep and reuse it.
    /// </summary>
    static IEnumerable<NeedCategoryModel> GetCategoriesToShow () => MB.Settings.Needs
      .Select(n => n.category)
      .Where(c => !c.isHouseBased)
      .Distinct();

    void SetUpRawFoodToggles ()
    {
      int usedSlots = 0;

      // One toggle is set up per key of the raw food permit collection, in that collection's
      // order.
      foreach (var kv in GameMB.StateService.Actors.rawFoodConsumptionPermits)
      {
        var raw = kv.Key;
        var slot = this.GetOrCreate(rawFoodToggles, usedSlots++);
        slot.SetUp(raw, OnRawFoodChanged);
      }

      this.HideRest(rawFoodToggles, usedSlots);
    }

    void SetUpRacesSlots ()
    {
      int usedSlots = 0;

      // Like the other pools, leftover race slots are hidden, so a race that stops being
      // revealed does not keep its old slot visible.
      foreach (RaceModel race in GameMB.RacesService.Races)
      {
        if (GameMB.RacesService.IsRevealed(race))
        {
          var slot = this.GetOrCreate(racesSlots, usedSlots++);
          slot.SetUp(race, GetCategoriesToShow());
        }
      }

      this.HideRest(racesSlots, usedSlots);
    }

    void SetUpMasterToggle ()
    {
      MasterToggleState state = GetMasterToggleState();
      // The toggle is interactable only while consumption control is not blocked.
      bool isActive = GameMB.EffectsService.IsConsumptionControlBlocked();
      rawFoodMasterToggle.SetUp(state, !isActive, OnMasterToggleClicked);
    }

    void OnRawFoodChanged (string rawFood, bool isOn)
    {
      GameMB.NeedsService.SetPermision(rawFood, isOn);
      // Only the master toggle is redrawn here; the clicked raw food toggle is not set up again.
      SetUpMasterToggle();
    }

    void OnMasterToggleClicked (bool isOn)
    {
      // The keys are copied to a list first, so the loop does not enumerate the collection that
      // SetPermision writes to.
      foreach (var raw in GameMB.StateService.Actors.rawFoodConsumptionPermits.Keys.ToList())
        GameMB.NeedsService.SetPermision(raw, isOn);

      SetUpMasterToggle();
      // The raw food toggles are rebuilt so each one shows the value just written.
      SetUpRawFoodToggles();
    }

    void OnNeedMasterToggleClicked ()
    {
      // A global need toggle has changed permissions for all revealed races, so the race rows are
      // rebuilt to match.
      SetUpRacesSlots();
    }

    void RebuildLayouts () => layouts.ForceRebuild();

    MasterToggleState GetMasterToggleState ()
    {
      // All is tested first, so it wins if both checks report true.
      if (GameMB.NeedsService.IsAllRawFoodPermited())
        return MasterToggleState.All;
      if (GameMB.NeedsService.IsAllRawFoodProhibited())
        return MasterToggleState.None;
      return MasterToggleState.Mixed;
    }

    protected override GameObject GetMainParent () => content.gameObject;

    void ResetAll ()
    {
      foreach (var raw in GameMB.StateService.Actors.rawFoodConsumptionPermits.Keys.ToList())
        GameMB.NeedsService.SetPermision(raw, true);

      // Only revealed races, and only needs that can be prohibited, are reset here.
      foreach (RaceModel race in GameMB.RacesService.ReaveledRaces)
        foreach (NeedModel need in MB.Settings.Needs)
          if (need.canBeProhibited)
            GameMB.NeedsService.SetPermision(race, need, true);
    }

    void SetUpLockedText ()
    {
      bool isLocked = GameMB.EffectsService.IsConsumptionControlBlocked();
      if (!isLocked)
      {
        lockedText.SetActive(false);
        return;
      }

      // The blocked message gets the display list of the effects that hold consumption control
      // locks.
      lockedText.text = GetText("GameUI_ConsumptionPopupButton_Blocked", GetBlockingEffectsList());
      lockedText.SetActive(true);
    }

    string GetBlockingEffectsList () => GameMB.EffectsService
      .GetEffectsDisplayList(GameMB.StateService.Effects.consumptionControlLocks);

    protected override void EditorSetUp ()
    {
      base.EditorSetUp();

      this.EnsureComponent(hideButton, out hideButton, "Content/HideButton");
      this.EnsureComponent(lockedText, out lockedText, "Content/LockedText");
      this.EnsureComponent(rawFoodMasterToggle, out rawFoodMasterToggle, "Content/RawFood/MasterToggle");
      this.EnsureArray(layouts, out layouts);
      this.EnsureArray(racesSlots, out racesSlots);
      this.EnsureArray(rawFoodToggles, out rawFoodToggles);
      this.EnsureArray(categoriesSlots, out categoriesSlots);
    }
  }
}
