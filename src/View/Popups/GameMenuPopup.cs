/*
 * In-game menu popup that opens whenever the game blackboard's menu-request stream emits. Each
 * opening refreshes the report, abandon and goals buttons, animates in, saves the game speed and
 * locks the time scale with this popup as owner. Close releases that lock before hiding, so every
 * exit that should resume play goes through Close rather than Hide. The abandon button asks for
 * confirmation in a decision popup, then either abandons the running game or, once objectives are
 * finished, clears the active-game flag and loads the world map. Options hides the menu and gives
 * the options popup AnimateShow as its return callback.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.Controller;
using Rendania.View.Popups.GameMenu;
using Sirenix.OdinInspector;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups
{
  public class GameMenuPopup : Popup
  {
    [SerializeField] Button optionsButton = default;
    [SerializeField] Button closeButton = default;
    [SerializeField] Button hideButton = default;
    [SerializeField] Button reportButton = default;
    [SerializeField] Button abandonButton = default;
    [SerializeField] Button wikiButton = default;
    [SerializeField] Button goalsButton = default;
    [SerializeField] TMP_Text reportButtonText = default;
    [SerializeField] TMP_Text abandonButtonText = default;
    [SerializeField] OptionsPopup optionsPopup = default;
    /// <summary>
    /// Passed to the report command as the caller canvas.
    /// </summary>
    [SerializeField] CanvasGroup canvasGroup = default;

    protected override void Start()
    {
      base.Start();
      StartButtons();
      PrepareForEvents();
    }

    private void PrepareForEvents()
    {
      // AddTo ties the subscription to this component's lifetime, and every emission runs the full
      // Show even if the menu is already open.
      GameMB.GameBlackboardService.OnGameMenuRequested.Subscribe( _ => Show() ).AddTo( this );
    }

    private void StartButtons()
    {
      // Both close and hide buttons go through Close, so the time-scale lock taken in Show is
      // released on either one.
      closeButton.AddCallback( Close );
      hideButton.AddCallback( Close );
      optionsButton.AddCallback( ShowOptions );
      reportButton.AddCallback( Report );
      abandonButton.AddCallback( AbandonGame );
      wikiButton.AddCallback( ShowWiki );
      goalsButton.AddCallback( ShowGoals );
    }

    private void Report()
    {
      // Publishes a report request that carries this menu's canvas group.
      MB.BlackboardService.UserReportRequested.OnNext( CreateReportCommand() );
    }

    private UserReportCommand CreateReportCommand()
    {
      return new UserReportCommand { callerCanvas = canvasGroup };
    }

    private void Show()
    {
      // Labels are rebuilt on every opening because finished objectives, tutorial state and goal
      // availability can change between openings.
      SetUpReportButton();
      SetUpAbandonButton();
      SetUpGoalsButton();

      AnimateShow();
      // The speed is saved before the lock is taken, and the lock is tied to this popup so that
      // Close can release the same owner.
      GameMB.TimeScaleService.SaveGameSpeed();
      GameMB.TimeScaleService.Lock( this, MB.SoundsManager.PlayFailedSound, false );
    }

    private void SetUpReportButton()
    {
      // The label combines a localized string with the display text of the submit-report control
      // binding.
      reportButtonText.text = GetText( "GameUI_GameMenu_Feedback",
          MB.InputService.GetOptionalControlDisplayString( MB.InputConfig.SubmitReport ) );
    }

    private void SetUpAbandonButton() { abandonButtonText.text = GetAbandonText(); }

    /// <summary>
    /// Precedence is finished, then tutorial, then plain abandon, so a tutorial whose objectives
    /// are finished shows the move-on text.
    /// </summary>
    private string GetAbandonText()
    {
      if ( IsFinished() )
        return GetText( "GameUI_GameMenu_MoveOn" );

      if ( IsAnyTutorial() )
        return GetText( "MenuUI_Options_SkipTutorial" );

      return GetText( "GameUI_GameMenu_Abandon" );
    }

    private void SetUpGoalsButton()
    {
      // The goals button is visible only while the meta perks service reports goals as enabled.
      goalsButton.SetActive( MB.MetaPerksService.AreGoalsEnabled() );
    }

    private void Close()
    {
      // The time-scale lock taken in Show is released before the popup hides.
      GameMB.TimeScaleService.Release( this, false );
      Hide();
    }

    private void AbandonGame()
    {
      // Forget starts the async flow without awaiting it, because button callbacks return void.
      AbandonGameAsync().Forget();
    }

    private async UniTaskVoid AbandonGameAsync()
    {
      // If the player declines, nothing changes and the menu stays open.
      if ( !await GetDecisionPopup().Show( GetAbandonPopupHeader(),
              GetAbandonPopupDesc() ) )
        return;

      // IsFinished is checked again after the await, so the state at the moment of confirmation
      // picks the branch.
      if ( IsFinished() )
        MoveOn();
      else
        Abandon();
    }

    private void Abandon()
    {
      // Records the abandon in analytics, clears the active-game flag and applies the reputation
      // abandon, then Close releases the lock and hides.
      GameMB.GameAnalyticsService.GameResult.GameAbandoned();
      MB.MetaStateService.Gameplay.hasActiveGame = false;
      GameMB.ReputationService.Abandon();
      Close();
    }

    private void MoveOn()
    {
      // Clears the active-game flag and starts loading the world map without calling Close.
      MB.MetaStateService.Gameplay.hasActiveGame = false;
      MB.Controller.LoadWorldMap().Forget();
    }

    private string GetAbandonPopupHeader()
    {
      // Ironman takes precedence, so a finished ironman run still gets the ironman header, and
      // GetAbandonPopupDesc follows the same order.
      if ( MB.IsIronman )
        return GetText( "GameUI_GameMenu_AbandonIronman_PopupHeader" );

      if ( !IsFinished() )
        return GetText( "GameUI_GameMenu_Abandon_PopupHeader" );

      return GetText( "GameUI_GameMenu_MoveOn_PopupHeader" );
    }

    private string GetAbandonPopupDesc()
    {
      if ( MB.IsIronman )
        return GetText( "GameUI_GameMenu_AbandonIronman_PopupDesc" );

      if ( !IsFinished() )
        return GetText( "GameUI_GameMenu_Abandon_PopupDesc" );

      return GetText( "GameUI_GameMenu_MoveOn_PopupDesc" );
    }

    private void ShowOptions()
    {
      // Hide rather than Close, so the time-scale lock stays held while options are open;
      // AnimateShow brings the menu back without rerunning Show's setup.
      Hide();
      optionsPopup.Show( AnimateShow );
    }

    private bool IsFinished()
    {
      return GameMB.StateService.GameObjectives.finished;
    }

    protected override GameObject GetMainParent()
    {
      return content.gameObject;
    }

    private void ShowWiki()
    {
      MB.BlackboardService.WikiPopupRequested.OnNext();
    }

    private void ShowGoals() { MB.BlackboardService.GoalsPopupRequested.OnNext( true ); }

    /// <summary>
    /// Binds each serialized field to its child path under this object, while the canvas group
    /// comes from the object itself.
    /// </summary>
    protected override void EditorSetUp()
    {
      base.EditorSetUp();
      this.EnsureComponent( canvasGroup, out canvasGroup );
      this.EnsureComponent( content, out content, "Content" );
      this.EnsureComponent( closeButton, out closeButton, "Content/Main/Close" );
      this.EnsureComponent( hideButton, out hideButton, "Content/Main/BG/Hide" );
      this.EnsureComponent( abandonButton, out abandonButton, "Content/Main/Abandon" );
      this.EnsureComponent( abandonButtonText, out abandonButtonText, "Content/Main/Abandon/Text" );
      this.EnsureComponent( reportButtonText, out reportButtonText, "Content/Main/Report/Text" );
      this.EnsureComponent( optionsButton, out optionsButton, "Content/Main/Options" );
      this.EnsureComponent( reportButton, out reportButton, "Content/Main/Report" );
      this.EnsureComponent( wikiButton, out wikiButton, "Content/Main/Wiki" );
      this.EnsureComponent( goalsButton, out goalsButton, "Content/Main/Goals" );
      this.EnsureComponent( optionsPopup, out optionsPopup, "Options" );
    }
  }
}
