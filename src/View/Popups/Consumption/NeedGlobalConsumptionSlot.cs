/*
 * Shows a need preview with a three-state toggle that sums up that need's permission across all
 * revealed races. A click writes the same permission for every revealed race, then calls the owner
 * back. Update rebuilds the toggle each frame once a model is set, so changes made in the race
 * rows show up here too.
 */
using Rendania.Model;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.View.Popups.Consumption
{
  public class NeedGlobalConsumptionSlot : GameMB
  {
    [SerializeField] NeedGameSlot needSlot;
    [SerializeField] MasterToggle toggle;

    NeedModel model;

    Action onPlayerInput;

    List<RaceModel> Races => GameMB.RacesService.ReaveledRaces;

    public void SetUp (NeedModel model, Action onPlayerInput)
    {
      this.model = model;
      this.onPlayerInput = onPlayerInput;

      SetUpSlot();
      SetUpToggle();
    }

    void SetUpSlot ()
    {
      needSlot.SetUp(model);
    }

    void SetUpToggle ()
    {
      MasterToggleState state = GetMasterToggleState();
      bool isActive = GameMB.EffectsService.IsConsumptionControlBlocked();
      // The toggle is interactable only while consumption control is not blocked.
      toggle.SetUp(state, !isActive, OnMasterToggleClicked);
    }

    MasterToggleState GetMasterToggleState ()
    {
      // None is tested first, and with no revealed races both loops return true, so the state is
      // None.
      if (IsEquallyProhibited(model))
        return MasterToggleState.None;
      if (IsEquallyAllowed(model))
        return MasterToggleState.All;
      return MasterToggleState.Mixed;
    }

    bool IsEquallyAllowed (NeedModel model)
    {
      foreach (var race in Races)
        if (!GameMB.NeedsService.IsPermited(race, model))
          return false;

      return true;
    }

    bool IsEquallyProhibited (NeedModel model)
    {
      foreach (var race in Races)
        if (GameMB.NeedsService.IsPermited(race, model))
          return false;

      return true;
    }

    void OnMasterToggleClicked (bool isOn)
    {
      foreach (var race in Races)
        GameMB.NeedsService.SetPermision(race, model, isOn);
      onPlayerInput();
    }

    void Update ()
    {
      if (model != null)
        SetUpToggle();
    }

    void EditorSetUp ()
    {
      this.EnsureComponent(needSlot, out needSlot);
      this.EnsureComponent(toggle, out toggle, "MasterToggle");
    }
  }
}
