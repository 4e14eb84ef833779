/*
 * Draws a three-state checkbox and turns a click into an on or off request for its owner. A click
 * from None asks for true and shows All; a click from Mixed or All asks for false and shows None.
 * The callback comes from SetUp, so SetUp must run before the first click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.Consumption
{
  public class MasterToggle : MB
  {

    [SerializeField] Button button;
    [SerializeField] GameObject checkmark;
    [SerializeField] GameObject mixedCheckmark;

    Action<bool> onUserInput;
    MasterToggleState state;

    void Start () => button.AddCallback(OnClick);

    public void SetUp (MasterToggleState state, bool isInteractable, Action<bool> onUserInput)
    {
      this.onUserInput = onUserInput;
      SwitchButton(isInteractable);
      UpdateState(state);
    }

    public void UpdateState (MasterToggleState state)
    {
      this.state = state;
      AdjustToStatus();
    }

    void OnClick ()
    {
      MasterToggleState newState = state == MasterToggleState.None
        ? MasterToggleState.All
        : MasterToggleState.None;

      // The callback runs before the new state is stored, so any state the owner sets during the
      // callback is replaced by the one computed above.
      onUserInput(state == MasterToggleState.None);
      state = newState;
      AdjustToStatus();
    }

    void AdjustToStatus ()
    {
      switch (state)
      {
        case MasterToggleState.None:
          checkmark.SetActive(false);
          mixedCheckmark.SetActive(false);
          break;
        case MasterToggleState.Mixed:
          checkmark.SetActive(false);
          mixedCheckmark.SetActive(true);
          break;
        case MasterToggleState.All:
          checkmark.SetActive(true);
          mixedCheckmark.SetActive(false);
          break;
        default:
          // A value outside the three states throws.
          throw new NotImplementedException(state.ToString());
      }
    }

    void SwitchButton (bool isInteractable) => button.interactable = isInteractable;

    void EditorSetUp ()
    {
      this.EnsureComponent(button, out button);
      this.EnsureComponent(checkmark, out checkmark, "Checkmark");
      this.EnsureComponent(mixedCheckmark, out mixedCheckmark, "MixedCheckmark");
    }

  }
}
