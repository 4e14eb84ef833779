/*
 * Writes and reads the main game state as a JSON file in the active profile folder. A state can
 * also be injected in memory, and the next load returns it instead of reading the file. A
 * new-or-loading flag, set by RequestNewGame or RequestLoading, tells callers which path to take,
 * and the regular load asserts that loading was requested. IsSaving is raised around each write so
 * observers can react.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model.State;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UniRx;
using Debug = UnityEngine.Debug;

namespace Rendania.Services
{
    public class GameSaveService : MetaService, IGameSaveService
    {
        public ReactiveProperty<bool> IsSaving { get; } = new ReactiveProperty<bool>();

        public const string GameSaveFileName = "Save.save";

        private bool isNewGame = true;
        private GameState injectedSave;

        public bool IsNewGame() => isNewGame;
        public bool IsSaveStored() => File.Exists(GetSavePath());

        public void RequestNewGame()
        {
            isNewGame = true;
        }

        public void RequestLoading()
        {
            // Loading needs either a stored file or an injected save. This is only checked when
            // debug assertions are on.
            if (DebugModes.Assertions)
                Assert.IsTrue(IsSaveStored() || injectedSave != null);

            isNewGame = false;
        }

        public async UniTask SaveState(GameState state)
        {
            IsSaving.Value = true;
            // Yields once before the blocking file write, so the frame can continue while IsSaving
            // is true. The yield is cancelled through DestroyToken.
            await Tasks.Yield(DestroyToken);
            JsonIO.SaveToFile(state, GetSavePath(), 3);
            IsSaving.Value = false;
            Debug.Log("[GS] Save completed!");
        }

        /// <summary>
        /// Writes immediately without yielding, so IsSaving is true only for the duration of the
        /// blocking call.
        /// </summary>
        public void ForceSaveState(GameState state)
        {
            IsSaving.Value = true;
            JsonIO.SaveToFile(state, GetSavePath(), 3);
            IsSaving.Value = false;
        }

        private string GetSavePath()
        {
            return Path.Combine(ProfilesService.GetFolderPath(), GameSaveFileName);
        }

        public async UniTask<GameState> LoadState()
        {
            if (injectedSave != null)
                return LoadInjectedState();

            return await LoadRegularSave();
        }

        private async UniTask<GameState> LoadRegularSave()
        {
            if (DebugModes.Assertions)
                Assert.IsFalse(IsNewGame());

            return await SavesIOService.Get<GameState>(GetSavePath(), Texts.SaveFiles.GameSaveNameKey);
        }

        private GameState LoadInjectedState()
        {
            // An injected save is handed out once. Clearing it makes the next load read the file
            // again.
            var save = injectedSave;
            injectedSave = null;
            return save;
        }

        public void InjectSave(GameState state)
        {
            injectedSave = state;
        }
    }
}
