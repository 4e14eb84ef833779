/*
 * Shows a canvas while a save runs and triggers the saves. Start binds the canvas to
 * GameSaveService.IsSaving, runs an auto-save on each autoSaveInterval tick, and for a new game
 * runs one initial save behind the loading screen. Each save awaits the game state write, then
 * writes world and meta state in that order.
 */
using Cysharp.Threading.Tasks;
using System;
using UniRx;
using UnityEngine;

namespace Rendania.View.HUD
{
    public class SavingBlend : GameMB
    {
        [SerializeField] private Canvas canvas;

        private void Start()
        {
            GameSaveService.IsSaving
                .Subscribe(SwitchBlend)
                .AddTo(this);
            RXService.Interval(Settings.autoSaveInterval)
                .Subscribe(_ => AutoSave().Forget())
                .AddTo(this);
            // Only games reported as new pass the filter, so loaded games skip the initial save.
            GameController.OnGameStarted
                .Where(isNew => isNew)
                .Subscribe(_ => ExecuteInitialSave())
                .AddTo(GetDestroyToken());
        }

        private void SwitchBlend(bool isOn)
        {
            canvas.enabled = isOn;
        }

        private async UniTaskVoid AutoSave()
        {
            // Auto-saves are skipped entirely while a tutorial is active.
            if (TutorialService.IsActive()) { return; }

            try
            {
                await StateService.SaveState();
                WorldStateService.SaveState();
                MetaStateService.SaveState();
            }
            catch (Exception e)
            {
                Log.Exception(e);
                TimeScaleService.Lock(this);
                SwitchBlend(false);
                Controller.ShowErrorPopup(Rendania.Controller.ErrorPopupMode.SavesIO);
            }
        }

        private void ExecuteInitialSave()
        {
            ExecuteInitialSaveAsync().Forget();
        }

        private async UniTaskVoid ExecuteInitialSaveAsync()
        {
            // The loading screen is keyed by this component, and the same key is used to hide it
            // after the save.
            Controller.ShowLoadingScreen(this);

            // Waits five frames before saving; the wait is cancelled if this object is destroyed.
            await Tasks.DelayFrame(5, GetDestroyToken());

            await StateService.SaveState();
            WorldStateService.SaveState();
            MetaStateService.SaveState();

            Controller.HideLoadingScreen(this);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(ref canvas);
        }
    }
}
