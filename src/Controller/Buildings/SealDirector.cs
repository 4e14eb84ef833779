/*
 * Plays the closing sequence once the seal is completed and then forces a game win. Completion is
 * detected from a kit-completed event, or at setup from existing state unless the game has already
 * finished. The sequence locks time, camera and UI with this object as the lock owner. It then
 * moves and zooms the camera to the first seal, plays that seal's closing animation and waits the
 * configured time. Finally it forces the win and releases the same locks.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Buildings;
using Rendania.Model.Configs;
using Rendania.Services;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Buildings
{
public class SealDirector : GameMB
{
    public SealsGameplayConfig Config => MB.Settings.sealsGameplayConfig;

    private void Start()
    {
        CallWhenGameReady(SetUp);
    }

    private void SetUp()
    {
        PrepareForEvents();
        CheckForGameFinished();
    }

    /// <summary>
    /// A game that has already finished does not replay the sequence at setup.
    /// </summary>
    private void CheckForGameFinished()
    {
        if(ReputationService.IsGameFinished())
            return;
        
        if(GameSealService.IsSealCompleted())
            OnSealCompleted();
    }

    private void PrepareForEvents()
    {
        GameSealService.OnKitCompleted
            .Where(GameSealService.IsSealCompleted)
            .Subscribe(OnSealCompleted)
            .AddTo(this);
    }

    private void OnSealCompleted()
    {
        // Takes the first seal only, and starts the sequence without awaiting it.
        ShowSealCompleted(BuildingsService.Seals.First().Value).Forget();
    }

    private async UniTask ShowSealCompleted(Seal seal)
    {
        LockTime();
        LockCamera();
        LockUI();
        
        await MoveCamera(seal.Center, Config.endAnimCameraMovementDuration);
        
        PlaySealClosedAnim(seal);
        // The wait is bound to this object's destroy token.
        await Tasks.DelaySec(Config.endAnimDuration, GetDestroyToken());

        FinishGame();
        ReleaseTime();
        ReleaseCamera();
        ReleaseUI();
    }

    private void PlaySealClosedAnim(Seal seal)
    {
        seal.ShowClosing();
    }

    private void LockTime()
    {
        // PlayFailedClickSound is passed as the lock's callback.
        TimeScaleService.Lock(this, PlayFailedClickSound);
    }
    
    private void ReleaseTime()
    {
        TimeScaleService.Release(this);
    }

    private void LockCamera()
    {
        GameController.CameraController.MovementLock.Lock(this);
        GameController.CameraController.ZoomLock.Lock(this);
        GameController.CameraController.RotationLock.Lock(this);
    }

    private void ReleaseCamera()
    {
        GameController.CameraController.MovementLock.Release(this);
        GameController.CameraController.ZoomLock.Release(this);
        GameController.CameraController.RotationLock.Release(this);
    }
    
    private void LockUI()
    {
        MB.UIService.SwitchUI(this, true);
    }
    
    private void ReleaseUI()
    {
        MB.UIService.SwitchUI(this, false);
    }

    private async UniTask MoveCamera(Vector3 target, float duration)
    {
        // The zoom tween is not awaited. It runs alongside the camera move with the same duration
        // and ease, so both finish together.
        DOTween
            .To(GetZoom, SetZoom, Config.endAnimZoom, duration)
            .SetEase(Config.cameraMovementEase);
        
        await GameController.CameraController
            .transform
            .DOMove(target, duration)
            .SetEase(Config.cameraMovementEase)
            .AsyncWaitForCompletion()
            .AsUniTask();
    }

    private float GetZoom()
    {
        return GameController.CameraController.zoomFactor;
    }
    
    /// <summary>
    /// ChangeZoom takes a delta, so the absolute tween value is turned into a difference. Example:
    /// a current zoom of 0.4 and a tween value of 0.6 calls ChangeZoom(0.2).
    /// </summary>
    private void SetZoom(float value)
    {
        GameController.CameraController.ChangeZoom(value - GetZoom());
    }

    private void FinishGame()
    {
        ReputationService.ForceGameWin();
    }
}
}
