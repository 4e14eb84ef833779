/*
 * World-map menu popup that shows whenever the world blackboard's menu-request stream emits. It
 * offers close, options, report and wiki buttons. It never touches the time scale, so its close
 * and hide buttons call Hide directly. Each Show refreshes the report label from the current
 * submit-report binding before animating in. Options hides the popup and gives the options popup
 * AnimateShow as the callback that brings it back.
 */
using Rendania.Controller;
using Rendania.View.Popups.GameMenu;
using Rendania.WorldMap;
using Sirenix.OdinInspector;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups
{
  public class WorldMenuPopup : Popup, IWorldObject
  {
    [SerializeField] Button optionsButton = default;
    [SerializeField] Button closeButton = default;
    [SerializeField] Button hideButton = default;
    [SerializeField] Button reportButton = default;
    [SerializeField] Button wikiButton = default;
    [SerializeField] TMP_Text reportButtonText = default;
    [SerializeField] OptionsPopup optionsPopup = default;
    [SerializeField] CanvasGroup canvasGroup = default;

    protected override void Start()
    {
      base.Start();
      StartButtons();
      PrepareForEvents();
    }

    private void PrepareForEvents()
    {
      // The subscription is disposed together with this component, and each emission reruns Show.
      this.GetWorldBlackboardService()
          .OnWorldMenuRequested.Subscribe( _ => Show() ).AddTo( this );
    }

    private void StartButtons()
    {
      closeButton.AddCallback( Hide );
      hideButton.AddCallback( Hide );
      optionsButton.AddCallback( ShowOptions );
      reportButton.onClick.AddListener( Report );
      wikiButton.onClick.AddListener( ShowWiki );
    }

    private void Report()
    {
      // Publishes a report request that carries this popup's canvas group.
      MB.BlackboardService.UserReportRequested.OnNext( CreateReportCommand() );
    }

    private UserReportCommand CreateReportCommand()
    {
      return new UserReportCommand { callerCanvas = canvasGroup };
    }

    /// <summary>
    /// Public entry that reopens the popup through Show, so the report label is refreshed, unlike
    /// the AnimateShow callback used after options.
    /// </summary>
    public void Back()
    {
      Show();
    }

    private void Show()
    {
      SetUpReportButton();
      AnimateShow();
    }

    private void SetUpReportButton()
    {
      reportButtonText.text = GetText( "GameUI_GameMenu_Feedback",
          MB.InputService.GetOptionalControlDisplayString( MB.InputConfig.SubmitReport ) );
    }

    private void ShowOptions()
    {
      // The popup hides while options are open; passing AnimateShow reopens it without rebuilding
      // the report label.
      Hide();
      optionsPopup.Show( AnimateShow );
    }

    private void ShowWiki()
    {
      MB.BlackboardService.WikiPopupRequested.OnNext();
    }

    protected override GameObject GetMainParent()
    {
      return content.gameObject;
    }

    /// <summary>
    /// Binds each serialized field to its child path, while the canvas group comes from the object
    /// itself.
    /// </summary>
    protected override void EditorSetUp()
    {
      base.EditorSetUp();
      this.EnsureComponent( canvasGroup, out canvasGroup );
      this.EnsureComponent( content, out content, "Content" );
      this.EnsureComponent( closeButton, out closeButton, "Content/Main/Close" );
      this.EnsureComponent( hideButton, out hideButton, "Content/Main/BG/Hide" );
      this.EnsureComponent( optionsButton, out optionsButton, "Content/Main/Options" );
      this.EnsureComponent( reportButton, out reportButton, "Content/Main/Report" );
      this.EnsureComponent( wikiButton, out wikiButton, "Content/Main/Wiki" );
      this.EnsureComponent( optionsPopup, out optionsPopup, "Options" );
      this.EnsureComponent( reportButtonText, out reportButtonText, "Content/Main/Report/Text" );
    }
  }
}
