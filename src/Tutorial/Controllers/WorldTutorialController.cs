/*
 * Runs the world-map tutorial that follows the second tutorial game. Once world tutorial loading
 * completes, it handles two cases. If the main tutorial is already finished, it only tops up the
 * meta level. Otherwise it clamps an interrupted world phase back to Tut2End and, at that phase,
 * starts the script. The script runs four sections in order (intro and capital upgrade, cycle,
 * seals, embark), each setting phases and waiting for tooltip closes or world events. Camera and
 * input locks are taken at the start and released at set points. The tooltipClosed flag is shared
 * by OnTooltipClosed and WaitForClosingTooltip.
 */
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Tutorial.Model;
using Rendania.Tutorial.UC;
using Rendania.Tutorial.Views;
using Rendania.WorldMap;
using UniRx;
using UnityEngine;

namespace Rendania.Tutorial.Controllers
{
  public class WorldTutorialController : WorldMB
  {
    TutorialsConfig Config => MB.Settings.tutorialsConfig;
    TutorialPhase Phase => MB.TutorialService.Phase.Value;

    /// <summary>
    /// Set when a tooltip closes and cleared by each WaitForClosingTooltip. A close before the wait
    /// starts does not count.
    /// </summary>
    bool tooltipClosed;

    void Start()
    {
      WorldTutorialService.AddLoadingCallback( SetUp );
    }

    void SetUp()
    {
      CheckForTutorialVisit();
      PrepareForEvents();
    }

    void PrepareForEvents()
    {
      BlackboardService.TutorialTooltipClosed.Subscribe( _ => OnTooltipClosed() )
                       .AddTo( this );
    }

    void CheckForTutorialVisit()
    {
      // When the main tutorial is already done, no script runs. Only the level check is queued
      // until world services load.
      if ( MB.TutorialService.IsMainFinished() )
      {
        WorldServices.AddLoadingCallback( CheckForSkippedLevel );

        return;
      }

      ClampTutorialPhase();

      if ( Phase == TutorialPhase.Tut2End )
        StartWorldTutorial();
    }

    void CheckForSkippedLevel() => EnsureLevel().Forget();

    void ClampTutorialPhase()
    {
      // Phases whose numeric value is from 305 up to 399 are reset to Tut2End. The check below
      // then restarts the world script from its start.
      if ( (int)Phase >= 305 && (int)Phase < 400 )
        MB.TutorialService.ResetTo( TutorialPhase.Tut2End );
    }

    void StartWorldTutorial()
    {
      LockLoadingScreen();
      SetPhase( TutorialPhase.WorldIntro );
      ShowWorldTutorial().Forget();
    }

    async UniTaskVoid ShowWorldTutorial()
    {
      // The camera and input locks are taken before the loading wait, so the player cannot act
      // during the opening camera moves.
      LockCamera();
      LockInput();
      await WaitForLoading();
      await ShowWorldIntroTutorial();
      await ShowCycleTutorial();
      await ShowSealsTutorial();
      await ShowEmbarkTutorial();
    }

    async UniTask WaitForLoading()
    {
      await Tasks.WaitUntil( WorldLoaded, GetDestroyToken() );
      await Tasks.DelayFrame( 2, GetDestroyToken() );
      ReleaseLoadingScreen();
    }

    async UniTask EnsureLevel()
    {
      // Nothing is granted if the level is already high enough or the run is ironman.
      if ( HasCorrectLevel() || MB.IsIronman )
        return;

      // Grants the exp still missing to the current level target. With exp 40 and target 100 this
      // is 60. If exp has reached the target, it grants 1.
      MB.MetaStateService.Rewards.expToGrant +=
        Mathf.Max( 1, MB.MetaStateService.Level.targetExp - MB.MetaStateService.Level.exp );

      await Tasks.WaitForObservable( MB.BlackboardService.MetaRewardsPopupClosed, this, GetDestroyToken() );
    }

    bool HasCorrectLevel() => MB.MetaStateService.Level.level >= Config.minWorldTutorialLevel;

    async UniTask ShowWorldIntroTutorial()
    {
      // A 0.01 s move places the camera at the intro position almost at once.
      await MoveCamera( Config.worldIntroInitialCameraPosition, Ease.Linear, 0.01f );
      await EnsureLevel();
      await Tasks.DelaySec( Config.worldIntroMovementDelay, GetDestroyToken() );
      // The pan is not awaited, so it plays while the intro tooltip is shown.
      MoveCamera( Config.worldIntroTargetCameraPosition, Config.worldIntroMovementEase, Config.worldIntroMovementDuration ).Forget();
      await WaitForClosingTooltip();
      // Forces the cycle to end and ensures the upgrade can be afforded before the capital upgrade
      // phase asks for one.
      ForceFinishCycle();
      EnsureResourcesForUpgrade();
      SetPhase( TutorialPhase.CapitalUpgrade );
      ReleaseInput();
      // Input is released for the purchase. The script continues once any upgrade is bought and
      // the world view is enabled again.
      await WaitForAnyUpgradeBought();
      await WaitForCapitalClosed();
      HideTooltip();
    }

    async UniTask ShowCycleTutorial()
    {
      LockInput();
      SetPhase( TutorialPhase.CycleIntro );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.CyclePreFinish );
      // Generation states are reset before waiting for the cycle end to reach
      // MapGenerationRequested.
      ResetGenerationStates();
      await WaitForNewCycle();
      HideTooltip();
    }

    async UniTask ShowSealsTutorial()
    {
      SetPhase( TutorialPhase.SealsGoal );
      await Tasks.DelaySec( Config.worldSealsTutorialDelay, GetDestroyToken() );

      // The pan to the seal is not awaited. The move to the embark view waits for the tooltip
      // close.
      MoveCamera( GetSealCameraPosition(), Config.worldIntroMovementEase,
                 Config.worldSealsMovementDuration ).Forget();

      await WaitForClosingTooltip();
      await MoveCamera( GetEmbarkCameraPosition(), Config.worldIntroMovementEase,
                       Config.worldEmbarkMovementDuration );
    }

    async Task ShowEmbarkTutorial()
    {
      SetPhase( TutorialPhase.EmbarkIntro );
      await Tasks.DelaySec( Config.worldEmbarkIntroInputReleaseDelay, GetDestroyToken() );
      ReleaseInput();
      ReleaseCamera();
      await WaitForFieldPicked();
      HideTooltip();
      SetPhase( TutorialPhase.EmbarkCaravans );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.EmbarkDifficulty );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.EmbarkPoints );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.WorldCTA );
      await WaitForClosingTooltip();
      SetPhase( TutorialPhase.WorldEnd );
      PlayEndSound();
    }

    void LockCamera()
    {
      // Only movement and zoom are locked on the world camera.
      WorldController.CameraController.MovementLock.Lock( this );
      WorldController.CameraController.ZoomLock.Lock( this );
    }

    void ReleaseCamera()
    {
      WorldController.CameraController.MovementLock.Release( this );
      WorldController.CameraController.ZoomLock.Release( this );
    }

    void SetPhase( TutorialPhase phase )
    {
      MB.TutorialService.Progress( phase );
    }

    UniTask WaitForClosingTooltip()
    {
      tooltipClosed = false;
      return Tasks.WaitUntil( () => tooltipClosed, GetDestroyToken() );
    }

    void EnsureResourcesForUpgrade()
    {
      if ( CapitalService.AnyUpgradeBought() )
        return;
      
      // For each price currency the player lacks, it adds the exact shortfall. Needing 5 and
      // holding 2 adds 3.
      foreach ( var price in Config.firstUpgrade.price )
      {
        if ( !MB.MetaEconomyService.Have( price.ToCurrency() ) )
          MB.MetaEconomyService.Add( new MetaCurrency( price.Name,
                                                      price.amount - MB.MetaEconomyService.GetAmount( price.Name ) ) );
      }
    }

    void OnTooltipClosed()
    {
      tooltipClosed = true;
    }

    async UniTask MoveCamera( Vector3 target, Ease ease, float duration )
    {
      await WorldController.CameraController.transform
                           .DOMove( target, duration )
                           .SetEase( ease )
                           .AsyncWaitForCompletion()
                           .AsUniTask();
    }

    void LockLoadingScreen() => MB.Controller.ShowLoadingScreen( this );
    void ReleaseLoadingScreen() => MB.Controller.HideLoadingScreen( this );
    void LockInput() => MB.InputService.LockInput( this );
    void ReleaseInput() => MB.InputService.ReleaseInput( this );

    void ResetGenerationStates() => WorldMapService.ResetGenerationStates();
    void ForceFinishCycle() => WorldCalendarService.ForceCycleEnd( true );

    void HideTooltip()
    {
      MB.TooltipsService.Get<TutorialTooltip>()?.AnimateHide();
    }

    bool WorldLoaded() => WorldServices.Loaded;

    void PlayEndSound()
    {
      MB.SoundsManager.PlaySoundEffect( MB.Sounds.TutorialWorldEnd );
    }

    UniTask WaitForAnyUpgradeBought() =>
      Tasks.WaitUntil( () => CapitalService.AnyUpgradeBought(), GetDestroyToken() );

    UniTask WaitForCapitalClosed() =>
      Tasks.WaitForObservable( WorldBlackboardService.OnWorldEnabled, this, GetDestroyToken() );

    UniTask WaitForNewCycle() =>
      Tasks.WaitForObservable( WorldBlackboardService.OnCycleEndPhase.Where( phase => phase ==
                                                                               CycleEndPhase.MapGenerationRequested ),
                              this, GetDestroyToken() );

    UniTask WaitForFieldPicked() =>
      Tasks.WaitForObservable( WorldBlackboardService.OnFieldPreviewShown, this, GetDestroyToken() );

    Vector3 GetSealCameraPosition() =>
      WorldMapUtils.CubicToWorld( MB.WorldStateService.Seals.Values.First().field ) + Config.worldEmbarkCameraOffset;

    Vector3 GetEmbarkCameraPosition()
    {
      var sealsPos = GetSealCameraPosition();

      // The offset is applied twice. With the seal at (20,0,40), an offset of (0,10,0) and a ratio
      // of 0.5, sealsPos is (20,10,40) and the result is (10,5,20) + (0,10,0) = (10,15,20).
      return sealsPos * Config.worldEmbarkCameraPathRatio + Config.worldEmbarkCameraOffset;
    }
  }
}
