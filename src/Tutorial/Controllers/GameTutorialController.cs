/*
 * Runs the scripted tutorial inside each of the four tutorial settlement games. After the biome
 * has loaded, it checks for a tutorial game, subscribes to scene-loading, game-result and
 * tooltip-closed events, normalises the saved phase, and picks one of four async scripts from the
 * current phase. Each script locks time and, from the second on, the camera. It waits for the game
 * services to load, lifts the loading screen, and then steps through phases with SetPhase, usually
 * pausing until the player closes a tooltip. The tooltipClosed flag links OnTooltipClosed to every
 * tooltip wait, and initialCameraPos links SaveCameraPosition to ZoomOut.
 */
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Buildings;
using Rendania.Buildings.UI;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Meta;
using Rendania.Services;
using Rendania.Services.UI;
using Rendania.Tutorial.Model;
using Rendania.Tutorial.UC;
using Rendania.Tutorial.Views;
using Rendania.View;
using UniRx;
using UnityEngine;

namespace Rendania.Tutorial.Controllers
{
  public class GameTutorialController : GameMB, IBackable
  {
    TutorialsConfig Config => MB.Settings.tutorialsConfig;
    TutorialPhase Phase => MB.TutorialService.Phase.Value;

    /// <summary>
    /// Set by the tooltip-closed event and cleared at the start of every WaitForClosingTooltip.
    /// AnyInputRead also reads it, so a tooltip close counts as input.
    /// </summary>
    bool tooltipClosed;
    /// <summary>
    /// Filled by SaveCameraPosition and read by ZoomOut. It stays at the zero vector until the
    /// first save.
    /// </summary>
    Vector3 initialCameraPos;

    void Start()
    {
      // Setup waits for the biome loading callback because the phase checks look up the tutorial
      // config for the current Biome.
      BiomeService.AddLoadingCallback( SetUp );
    }

    void SetUp()
    {
      CheckForTutorialGame();
    }

    void PrepareForEvents()
    {
      // On scene loading and on a game result, the phase is re-normalised. A finished game jumps
      // to its end phase, and an unfinished one rewinds to its start phase.
      Controller.OnSceneLoadingStarted.Subscribe( _ => EnsureCorrectTutorialState() )
                .AddTo( this );

      ReputationService.OnGameResult.Subscribe( _ => EnsureCorrectTutorialState() )
                       .AddTo( this );

      // CheckForGameRewards only pays out at an end phase. For a finished game,
      // SetEndTutorialPhase in the subscription above can supply that end phase.
      ReputationService.OnGameResult.Subscribe( _ => CheckForGameRewards() )
                       .AddTo( this );

      BlackboardService.TutorialTooltipClosed.Subscribe( _ => OnTooltipClosed() )
                       .AddTo( this );
    }

    void CheckForTutorialGame()
    {
      // A non-tutorial game subscribes to nothing and leaves the phase untouched.
      if ( !IsAnyTutorial() )
        return;

      PrepareForEvents();
      SetStartingTutorialPhase();

      // A save reloaded when its phase already equals this biome's end phase (e.g. Tut1End)
      // returns here. Otherwise the switch below would start the next tutorial's script inside
      // this game.
      if ( IsLoadingOngoingTutorial() )
        return;

      CheckForTutorialStart();
    }

    bool IsLoadingOngoingTutorial() =>
      GameController.WasLoaded && Phase == Config.GetEndPhaseFor( Config.GetConfigFor( Biome ) );

    void CheckForTutorialStart()
    {
      // None starts the first script, and each TutNEnd phase starts script N+1. Any other phase
      // starts nothing.
      switch ( Phase )
      {
        case TutorialPhase.None:
          StartFirstTutorialGame();
          break;
        case TutorialPhase.Tut1End:
          StartSecondTutorialGame();
          break;
        case TutorialPhase.Tut2End:
          StartThirdTutorialGame();
          break;
        case TutorialPhase.Tut3End:
          StartFourthTutorialGame();
          break;
        default: return;
      }
    }

    void StartFirstTutorialGame()
    {
      // The loading screen is held with this controller as owner until the script calls
      // ReleaseLoadingScreen after GameLoaded turns true.
      LockLoadingScreen();
      ShowFirstTutorial( GetDestroyToken() ).Forget();
    }

    void StartSecondTutorialGame()
    {
      LockLoadingScreen();
      // The second to fourth scripts open on an input phase. They move on once any input is read
      // or a tooltip is closed.
      SetPhase( TutorialPhase.Tut2Input );
      ShowSecondTutorial( GetDestroyToken() ).Forget();
    }

    void StartThirdTutorialGame()
    {
      LockLoadingScreen();
      SetPhase( TutorialPhase.Tut3Input );
      ShowThirdTutorial( GetDestroyToken() ).Forget();
    }

    void StartFourthTutorialGame()
    {
      LockLoadingScreen();
      SetPhase( TutorialPhase.Tut4Input );
      ShowFourthTutorial( GetDestroyToken() ).Forget();
    }

    async UniTaskVoid ShowFirstTutorial( CancellationToken token )
    {
      LockTime();
      await Tasks.WaitUntil( GameLoaded, token );
      // Waits two frames after the services report loaded before the loading screen is lifted.
      await Tasks.DelayFrame( 2, token );
      ReleaseLoadingScreen();
      SetPhase( TutorialPhase.CameraControl );
      // Waits two more frames before CameraHasMoved starts polling for a velocity of at least 0.1.
      await Tasks.DelayFrame( 2, token );
      await Tasks.WaitUntil( CameraHasMoved, token );
      await Tasks.DelaySec( Config.cameraControlLinger, token );
      HideTooltip();
      SetPhase( TutorialPhase.Impatience );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.Reputation );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.ReputationPick );
      // BuildingWasPicked turns true once no reputation rewards are left to collect.
      await Tasks.WaitUntil( BuildingWasPicked, token );
      HideTooltip();
      SetPhase( TutorialPhase.TimeControl );
      // Time is unlocked only here, so TimeResumed (timeScale above 0.1) can become true.
      UnlockTime();
      await Tasks.WaitUntil( TimeResumed, token );
      HideTooltip();
      SetPhase( TutorialPhase.Wood );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.Tut1End );
    }

    async UniTaskVoid ShowSecondTutorial( CancellationToken token )
    {
      LockTime();
      LockCamera();
      await Tasks.WaitUntil( GameLoaded, token );
      await Tasks.DelayFrame( 2, token );
      ReleaseLoadingScreen();
      await Tasks.WaitUntil( AnyInputRead, token );
      HideTooltip();
      await Tasks.DelaySec( Config.resolvePreDelay, token );
      SetPhase( TutorialPhase.ResolveLow );
      await Tasks.DelaySec( Config.lowResolveDelay, token );
      // Animates the first race's resolve bar to -1 to show low resolve. The tween runs on its own
      // while the tooltip wait starts.
      SetFirstRaceResolve( -1.00f );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.ResolveHigh );
      await Tasks.DelaySec( Config.highResolveDelay, token );
      // Raises the bar to the x component of the race's reputation threshold to show high resolve.
      SetFirstRaceResolve( GameMB.RacesService.Races.First().resolveForReputationTreshold.x );
      await WaitForClosingTooltip();
      // Animates the bar back to the race's initialResolve. The tutorial values do not stay in the
      // game.
      SetFirstRaceResolve( GameMB.RacesService.Races.First().initialResolve );
      SetPhase( TutorialPhase.Needs );
      await Tasks.DelaySec( Config.needsInitialDelay, token );
      ShowRacePanel();
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.NeedsMany );
      HideRacePanel();
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.Farm );
      // Saves the camera and marks free grass fields. It then moves to the farm spot, waits for a
      // tooltip close, unmarks the grass and returns the camera.
      await ZoomOnFarmingSpot( token );
      SetPhase( TutorialPhase.Tut2Goal );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.Tut2End );
      UnlockCamera();
      UnlockTime();
    }

    async UniTaskVoid ShowThirdTutorial( CancellationToken token )
    {
      LockTime();
      LockCamera();
      await Tasks.WaitUntil( GameLoaded, token );
      await Tasks.DelayFrame( 2, token );
      ReleaseLoadingScreen();
      await Tasks.WaitUntil( AnyInputRead, token );
      HideTooltip();
      SetPhase( TutorialPhase.HostilityGeneral );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.HostilityLevels );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.HostilityManage );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.SeasonalEffectsActivation );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.SeasonalEffectsLevels );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.Tut3Goal );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.Tut3End );
      UnlockCamera();
      UnlockTime();
    }

    async UniTaskVoid ShowFourthTutorial( CancellationToken token )
    {
      LockTime();
      LockCamera();
      await Tasks.WaitUntil( GameLoaded, token );
      await Tasks.DelayFrame( 2, token );
      ReleaseLoadingScreen();
      await Tasks.WaitUntil( AnyInputRead, token );
      // Input and cancel stay locked from the first input until the script ends, so only tooltip
      // interaction drives this tutorial.
      LockInput();
      HideTooltip();
      SetPhase( TutorialPhase.Rainpunk );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.InstallingEngines );
      // The camera is saved before moving to the workshop, so the later ZoomOut returns to this
      // spot.
      SaveCameraPosition();
      await MoveCamera( Config.workshopMovementPosition, Config.workshopMovementDuration );
      FocusOnWorkshop();
      // Registering as a backable lets the empty Back method absorb back actions while the
      // workshop panel is open. ReleaseBack undoes this once the panel closes.
      BlockBack();
      // Waits until the first workshop's state has rainpunkUnlocked set.
      await WaitForInstalledEngines();
      SetPhase( TutorialPhase.UsingEngines );
      await WaitForClosingTooltip();
      CloseWorkshopPanel();
      ReleaseBack();
      SetPhase( TutorialPhase.RainpunkPrice );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.BlightrotGrowth );
      // Adds one cyst after each delay, cystsAmount times. For example, 3 cysts with a 0.5 s delay
      // finish after about 1.5 s.
      await SpawnCysts();
      await WaitForClosingTooltip();
      // Cysts are removed before the camera returns, and the cystsBurned stat is zeroed
      // afterwards.
      RemoveCysts();
      await ZoomOut();
      SetPhase( TutorialPhase.Tut4Goal );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.Tut4End );
      ReleaseInput();
      UnlockCamera();
      UnlockTime();
    }

    void FocusOnWorkshop()
    {
      WorkshopPanel.Instance.Show( GetWorkshop() );
      // Asks for the rainpunk tab after the panel is shown for the workshop.
      GameBlackboardService.OnRainpunkTabRequested.OnNext( Unit.Default );
    }

    async UniTask SpawnCysts()
    {
      // A cystsAmount of zero or less spawns nothing.
      for ( int i = 0; i < Config.cystsAmount; i++ )
      {
        await Tasks.DelaySec( Config.cystsSpawnDelay, GetDestroyToken() );
        GetWorkshop().GetBuildingBlight().AddCysts( 1 );
      }
    }

    void RemoveCysts()
    {
      GetWorkshop().GetBuildingBlight().ForceAllCystsRemoval();
      StateService.Stats.cystsBurned = 0;
    }

    void CloseWorkshopPanel()
    {
      WorkshopPanel.Instance.Hide();
    }

    UniTask WaitForInstalledEngines() =>
      Tasks.WaitUntil( () => GetWorkshop().state.rainpunkUnlocked, GetDestroyToken() );

    /// <summary>
    /// Uses the first workshop in the dictionary's values. LINQ First throws if there is no
    /// workshop.
    /// </summary>
    Workshop GetWorkshop() => GameMB.BuildingsService.Workshops.Values.First();

    void ShowRacePanel() => GameBlackboardService.OnRacePanelShowRequested.OnNext( GameMB.RacesService.Races.First() );
    void HideRacePanel() => GameBlackboardService.OnRacePanelHideRequested.OnNext( GameMB.RacesService.Races.First() );

    UniTask WaitForClosingTooltip()
    {
      // Clearing the flag first means only a close after this call ends the wait. An earlier close
      // is ignored.
      tooltipClosed = false;
      return Tasks.WaitUntil( () => tooltipClosed, GetDestroyToken() );
    }

    void OnTooltipClosed()
    {
      tooltipClosed = true;
    }

    /// <summary>
    /// The resolve tween is fire-and-forget, so callers never wait for the animation. It starts
    /// from the race's current resolve.
    /// </summary>
    void SetFirstRaceResolve( float amount )
    {
      var race = GameMB.RacesService.Races.First().Name;
      DOTween.To( () => GameMB.ResolveService.GetResolveFor( race ),
                 v => GameMB.ResolveService.SetRaceResolve( race, v ), amount,
                 Config.resolveBarAnimationDuration )
             .SetEase( Config.resolveBarAnimationEase );
    }

    async UniTask ZoomOnFarmingSpot( CancellationToken token )
    {
      SaveCameraPosition();
      await HighlightGrass();
      await MoveCamera( Config.farmMovementPosition, Config.farmMovementDuration );
      await WaitForClosingTooltip();
      await UnHighlightGrass();
      await ZoomOut();
    }

    void SaveCameraPosition() => initialCameraPos = GameMB.GameController.CameraController.Position;

    async UniTask ZoomOut()
    {
      // The return move uses farmMovementDuration even when coming back from the workshop.
      await MoveCamera( initialCameraPos, Config.farmMovementDuration );
    }

    async UniTask MoveCamera( Vector3 target, float duration )
    {
      // Every game-camera move uses farmMovementEase and finishes when the DOTween move completes.
      await GameMB.GameController.CameraController.transform
                  .DOMove( target, duration )
                  .SetEase( Config.farmMovementEase )
                  .AsyncWaitForCompletion()
                  .AsUniTask();
    }

    void SetPhase( TutorialPhase phase )
    {
      Log.Info( $"[TUT] has moved to {phase}" );
      MB.TutorialService.Progress( phase );
    }

    bool CameraHasMoved() => GameMB.GameController.CameraController.movementVelocity.magnitude >= 0.1f;
    /// <summary>
    /// tooltipClosed can still be true from an earlier close, which then satisfies this check at
    /// once.
    /// </summary>
    bool AnyInputRead() => MB.InputService.WasTriggeredAny() || tooltipClosed;
    bool BuildingWasPicked() => GameMB.ReputationRewardsService.RewardsToCollect.Value == 0;
    bool TimeResumed() => Time.timeScale > 0.1f;

    /// <summary>
    /// Locks time with this controller as owner. The unpause callback does nothing, so the lock
    /// holds until UnlockTime.
    /// </summary>
    void LockTime() => GameMB.TimeScaleService.Lock( this, OnPlayerTryingToUnpause, true );
    void UnlockTime() => GameMB.TimeScaleService.Release( this );
    void LockCamera()
    {
      GameMB.GameController.CameraController.MovementLock.Lock( this );
      GameMB.GameController.CameraController.ZoomLock.Lock( this );
      GameMB.GameController.CameraController.RotationLock.Lock( this );
    }

    void UnlockCamera()
    {
      GameMB.GameController.CameraController.MovementLock.Release( this );
      GameMB.GameController.CameraController.ZoomLock.Release( this );
      GameMB.GameController.CameraController.RotationLock.Release( this );
    }

    void LockInput()
    {
      MB.InputService.LockInput( this );
      MB.InputService.LockCancel( this );
    }

    void ReleaseInput()
    {
      MB.InputService.ReleaseInput( this );
      MB.InputService.ReleaseCancel( this );
    }

    void BlockBack()
    { 
      MB.BackableService.Register( this );
    }

    void ReleaseBack()
    { 
      MB.BackableService.Unregister( this );
    }

    public void Back()
    { 
      // Block back
    }

    void LockLoadingScreen() => MB.Controller.ShowLoadingScreen( this );
    void ReleaseLoadingScreen() => MB.Controller.HideLoadingScreen( this );

    void OnPlayerTryingToUnpause()
    {
    }

    bool GameLoaded() => GameMB.GameServices.Loaded;

    /// <summary>
    /// Only the block matching the current phase consumes its rewards, because Phase has a single
    /// value.
    /// </summary>
    void CheckForGameRewards()
    {
      if ( Phase == TutorialPhase.Tut1End )
      {
        foreach ( var reward in Config.tut1Config.rewards )
          reward.Consume();
      }

      if ( Phase == TutorialPhase.Tut2End )
      {
        foreach ( var reward in Config.tut2Config.rewards )
          reward.Consume();
      }
      
      if ( Phase == TutorialPhase.Tut3End )
      {
        foreach ( var reward in Config.tut3Config.rewards )
          reward.Consume();
      }

      if ( Phase == TutorialPhase.Tut4End )
      {
        foreach ( var reward in Config.tut4Config.rewards )
          reward.Consume();
      }
    }

    void OnDestroy()
    {
      // A destroyed controller still releases its loading-screen hold, so a script cancelled
      // before ReleaseLoadingScreen does not leave the screen up.
      if ( MB.Controller != null )
      {
        ReleaseLoadingScreen();
      }
    }

    void HideTooltip()
    {
      MB.TooltipsService.Get<TutorialTooltip>()?.AnimateHide();
    }

    async UniTask HighlightGrass()
    {
      // Marks a field only if it is grass, empty at its X and Y, and not part of a glade. The
      // yield lets a frame pass before the camera moves.
      foreach ( Field field in GameMB.MapService.Fields.objects )
      {
        if ( IsFreeGrass( field ) )
          field.Mark();
      }

      await Tasks.Yield( GetDestroyToken() );
    }

    async UniTask UnHighlightGrass()
    {
      foreach ( Field field in GameMB.MapService.Fields.objects )
      {
        if ( IsFreeGrass( field ) )
          field.UnMark();
      }

      await Tasks.Yield( GetDestroyToken() );
    }

    bool IsFreeGrass( Field field )
    {
      return field.Type == FieldType.Grass
        && GameMB.MapService.IsFieldEmpty( field.X, field.Y )
        && !GameMB.GladesService.IsGlade( field.Pos );
    }

    void EnsureCorrectTutorialState()
    {
      if ( GameMB.ReputationService.IsGameFinished() )
      {
        SetEndTutorialPhase();
      }
      else
      {
        SetStartingTutorialPhase();
      }
    }

    void SetEndTutorialPhase()
    {
      TutorialGameConfig config = MB.Settings.tutorialsConfig.GetConfigFor( GameMB.Biome );

      // The bounds are strict, so a phase already at the start or end phase is left as it is. Only
      // phases between them jump to the end.
      if ( Phase > Config.GetStartPhaseFor( config ) && Phase < Config.GetEndPhaseFor( config ) )
      {
        MB.TutorialService.Progress( Config.GetEndPhaseFor( config ) );
      }
    }

    void SetStartingTutorialPhase()
    {
      TutorialGameConfig config = MB.Settings.tutorialsConfig.GetConfigFor( GameMB.Biome );

      // Rewinds a phase that lies strictly between start and end back to the start, using ResetTo
      // instead of Progress.
      if ( Phase > Config.GetStartPhaseFor( config ) && Phase < Config.GetEndPhaseFor( config ) )
      {
        MB.TutorialService.ResetTo( Config.GetStartPhaseFor( config ) );
      }
    }
  }
}
