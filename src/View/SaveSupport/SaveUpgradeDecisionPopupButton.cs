/*
 * Reusable option button. SetUp stores an option and a callback, writes the button text and
 * activates the button. A click passes the stored option to the callback. The click listener is
 * added once in Start, so reusing the button for a new decision only swaps the stored fields.
 */
using Rendania.Services;
using Sirenix.OdinInspector;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.SaveSupport
{
  public class SaveUpgradeDecisionPopupButton : MB
  {
    [SerializeField] Button button = default;
    [SerializeField] TMP_Text text = default;

    SaveUpgradeOption option;
    Action<SaveUpgradeOption> callback;

    private void Start()
    {
      button.AddCallback( OnClick );
    }

    public void SetUp( SaveUpgradeOption option, Action<SaveUpgradeOption> callback )
    {
      this.option = option;
      this.callback = callback;
      SetUpText();
      SetActive( true );
    }

    private void SetUpText()
    {
      text.text = option.buttonText;
    }

    private void OnClick()
    {
      // Relies on SetUp having stored a callback before the first click.
      callback( option );
    }

    private void EditorSetUp()
    {
      this.EnsureComponent( button, out button );
      this.EnsureComponent( text, out text, "Text" );
    }
  }
}
