/*
 * Shows this popup whenever the save support service publishes a non-null capital resolve
 * completion source, keeps that source, and completes it once the player confirms, so whatever
 * awaits it resumes only after the hide has begun.
 */
using Cysharp.Threading.Tasks;
using Rendania.View.Popups;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.SaveSupport
{
  /// <summary>
  /// Holds the capital resolve task open until the player confirms the notice of refunded
  /// upgrades.
  /// </summary>
  public class CapitalSaveSupportPopup : Popup
  {
    [SerializeField] Button confirmButton = default;

    UniTaskCompletionSource taskCompletion;

    protected override void Start()
    {
      confirmButton.AddCallback( Confirm );
      MB.SavesSupportService.CapitalResolveTask
          .Where( t => t != null )
          .Subscribe( Show )
          .AddTo( this );
    }

    private void Show( UniTaskCompletionSource taskCompletion )
    {
      // Kept so Confirm completes the most recently shown source.
      this.taskCompletion = taskCompletion;
      AnimateShow();
    }

    private void Confirm()
    {
      Hide();
      taskCompletion.TrySetResult();
    }

    protected override GameObject GetMainParent()
    {
      return content.gameObject;
    }
  }
}
