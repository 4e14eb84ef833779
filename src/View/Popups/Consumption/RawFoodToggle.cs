/*
 * Shows one raw food with its stored amount and a permission toggle that is interactable only
 * while consumption control is not blocked. A click is only passed on to the owner, which writes
 * the permission.
 */
using Rendania.Model;
using System;
using UnityEngine;

namespace Rendania.View.Popups.Consumption
{
  public class RawFoodToggle : GameMB
  {

    [SerializeField] HUD.GoodSlot goodSlot;
    [SerializeField] ToggleButton toggle;

    string good;

    Action<string, bool> onUserInput;

    public void SetUp (string good, Action<string, bool> onUserInput)
    {
      this.good = good;
      this.onUserInput = onUserInput;

      SetUpGood();
      SetUpToggle();

      SetActive(true);
    }

    void SetUpToggle ()
    {
      bool isPermitted = GameMB.NeedsService.IsPermited(good);
      bool isActive = GameMB.EffectsService.IsConsumptionControlBlocked();
      toggle.SetUp(isPermitted, !isActive, OnToggleClicked);
    }

    /// <summary>
    /// The amount is read once here and is not refreshed until the next SetUp.
    /// </summary>
    void SetUpGood () => goodSlot.SetUp(new Good(good, GameMB.StorageService.GetAmount(good)));

    void OnToggleClicked (bool isOn)
    {
      onUserInput(good, isOn);
    }

    void EditorSetUp ()
    {
      this.EnsureComponent(goodSlot, out goodSlot);
      this.EnsureComponent(toggle, out toggle, "Toggle");
    }
  }
}
