/*
 * Binds a TMP dropdown to a ReactiveProperty<TwitchPollMode>. SetUp fills one localized option per
 * enum value and selects the current mode. Picking an option writes the matching mode back. The
 * tooltip reads the property each time it asks for text, so it follows the current mode.
 */
using System;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using Rendania.Services.Twitch;
using Rendania.View.HUD;

namespace Rendania.View.Popups.GameMenu
{
  public class PollModeDropdown : MB
  {
    [SerializeField] TMP_Dropdown dropdown;
    [SerializeField] SimpleTooltipRemoteTrigger tooltipTrigger;

    ReactiveProperty<TwitchPollMode> property;

    void Start()
    {
      StartDropdown();

      StartTooltip();
    }

    void StartDropdown()
    {
      dropdown.onValueChanged
        .AsObservable()
        .Subscribe(OnOptionPicked)
        .AddTo(this);
    }

    void StartTooltip()
    {
      tooltipTrigger.SetUp(GetTooltipHeader, GetTooltipDesc);
    }

    public void SetUp(ReactiveProperty<TwitchPollMode> property)
    {
      this.property = property;

      SetUpOptions();

      SetUpValue();
    }

    void SetUpOptions()
    {
      // The dropdown index and the enum's integer value are treated as the same here and in
      // OnOptionPicked and SetUpValue, so they match only while the enum values run 0, 1, 2 in the
      // order Enum.GetValues returns them.
      dropdown.options = Array.ConvertAll(GetAllPollModes(), m => new TMP_Dropdown.OptionData(GetModeDisplayName(m))).ToList();
    }

    string GetModeDisplayName(TwitchPollMode mode)
    {
      // The key is built from the enum member name, so each mode needs a matching localization
      // entry.
      return GetText($"MenuUI_Options_Twitch_PollMode_{mode}");
    }

    string GetModeDesc(TwitchPollMode mode)
    {
      return GetText($"MenuUI_Options_Twitch_PollMode_Tooltip_{mode}");
    }

    TwitchPollMode[] GetAllPollModes()
    {
      return Enum.GetValues(typeof(TwitchPollMode))
          .OfType<TwitchPollMode>()
          .ToArray();
    }

    string GetTooltipHeader()
    {
      return GetModeDisplayName(property.Value);
    }

    string GetTooltipDesc()
    {
      return GetModeDesc(property.Value);
    }

    void OnOptionPicked(int option)
    {
      property.Value = (TwitchPollMode)option;
    }

    void SetUpValue()
    {
      dropdown.value = (int)property.Value;
    }

    void EditorSetUp()
    {
      this.EnsureComponent(dropdown, out dropdown, "Dropdown");
      this.EnsureComponent(tooltipTrigger, out tooltipTrigger);
    }
  }
}
