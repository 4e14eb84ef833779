/*
 * Popup that presents a save-upgrade choice. Each non-null decision from the save-support stream
 * supplies the header, the description and a list of options. Each option is bound to a pooled
 * button that shares one click handler. Clicking any button hides the popup and completes the
 * decision's task with that option.
 */
using Rendania.Services;
using Rendania.View.Popups;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using TMPro;
using UniRx;
using UnityEngine;

namespace Rendania.View.SaveSupport
{
  public class SaveUpgradeDecisionPopup : Popup
  {
    [SerializeField] TMP_Text header;
    [SerializeField] TMP_Text desc;
    [SerializeField] List<SaveUpgradeDecisionPopupButton> buttons = default;

    SaveUpgradeDecision decision;

    protected override void Start()
    {
      MB.SavesSupportService.SaveUpgradeDecisionTask
          .Where( t => t != null )
          .Subscribe( Show )
          .AddTo( this );
    }

    private void Show( SaveUpgradeDecision decision )
    {
      this.decision = decision;
      SetUpTexts();
      SetUpSlots();
      AnimateShow();
    }

    private void SetUpTexts()
    {
      header.text = decision.header;
      desc.text = decision.description;
    }

    private void SetUpSlots()
    {
      // Counts the buttons used, in option order. For example, with 2 options and 3 buttons,
      // buttons 0 and 1 are set up and HideRest hides button 2.
      int createdIdx = 0;

      foreach ( SaveUpgradeOption option in decision.options )
        this.GetOrCreate( buttons, createdIdx++ ).SetUp( option, OnClick );

      this.HideRest( buttons, createdIdx );
    }

    private void OnClick( SaveUpgradeOption option )
    {
      Hide();
      // The chosen option becomes the task's result, so the awaiter receives it directly.
      decision.task.TrySetResult( option );
    }

    protected override GameObject GetMainParent()
    {
      return content.gameObject;
    }

    protected override void EditorSetUp()
    {
      base.EditorSetUp();
      this.EnsureComponent( header, out header, "Title" );
      this.EnsureComponent( desc, out desc, "Desc" );
      this.EnsureArray( buttons, out buttons );
    }
  }
}
