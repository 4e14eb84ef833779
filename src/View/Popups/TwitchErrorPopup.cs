using Rendania.Services.Twitch.Networking;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups
{
  /// <summary>
  /// Asks the player what to do with Twitch requests that ran out of tries: send them again, or
  /// log out.
  /// </summary>
  public class TwitchErrorPopup : Popup
  {
    [SerializeField] Button retryButton = default;
    [SerializeField] Button logoutButton = default;
    [SerializeField] TMP_Text descText = default;

    TwitchErrorTask task;

    protected override void Start()
    {
      retryButton.AddCallback( () => SetResult( TwitchErrorDecision.Retry ) );
      logoutButton.AddCallback( () => SetResult( TwitchErrorDecision.Logout ) );
      MB.TwitchService.ErrorTask
          .Where( t => t != null )
          .Subscribe( Show )
          .AddTo( this );
    }

    private void Show( TwitchErrorTask task )
    {
      this.task = task;
      descText.text = GetText( Texts.UI.TwitchErrorPopupTexts.DescKey );
      AnimateShow();
    }

    private void SetResult( TwitchErrorDecision decision )
    {
      // The decision is read as soon as the task completes, so it is set first.
      task.decision = decision;
      task.completionSource.TrySetResult();
      Hide();
    }

    protected override GameObject GetMainParent()
    {
      return content.gameObject;
    }
  }
}
