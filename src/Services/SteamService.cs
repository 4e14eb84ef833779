/*
 * Connects the game to Steam through Steamworks.NET for achievements, the store overlay and the
 * Steam Deck on-screen keyboard. Loading adds a SteamManager object and waits one frame, then
 * registers the callbacks only if Steam has initialized. After that, an unscaled one-second
 * interval calls SteamAPI.RunCallbacks, which is when the achievement and overlay handlers fire.
 * Setup failures are logged rather than thrown.
 */
using System;
using Cysharp.Threading.Tasks;
using Steamworks;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services {
    public class SteamService : Service, IPlatformService {

        const string forceNoSteamdeckKey = "nosteamdeckcheck";

        public bool IsReady => SteamManager.Initialized;
        public float AchivUnlockInterval => 2f;

        readonly CommandLineArgsReader argsReader = new();

        /// <summary>
        /// True while a StoreStats loop runs, so a later Save waits for the earlier one to finish.
        /// </summary>
        bool saving;
        CGameID gameID;
        Callback<UserAchievementStored_t> achivCallback;
        Callback<GameOverlayActivated_t> overlayCallback;
        /// <summary>
        /// Assigned only in SetUp, so it stays false when Steam did not initialize.
        /// </summary>
        bool isSteamdeck;

        protected override async UniTask OnLoading() {
            await Init();
            // The interval runs on unscaled time, so callbacks keep being pumped while time scale
            // is 0, and it is disposed with the controller's token.
            RXService.Interval(1f, true).Subscribe(SlowUpdate).AddTo(Controller.GetToken());
        }

        async UniTask Init() {
            try {
                new GameObject("Steam Manager").AddComponent<SteamManager>();
                await UniTask.Yield();
                SetUp();
            } catch (Exception e) {
                Log.Exception(e);
            }
        }

        void SlowUpdate() {
            SteamAPI.RunCallbacks();
        }

        void SetUp() {
            if (!SteamManager.Initialized) {
                return;
            }
            UnityEngine.Debug.Log("[Steam] Prepare callbacks...");
            // Kept so that achievement callbacks for other app ids can be ignored.
            gameID = new CGameID(SteamUtils.GetAppID());
            achivCallback = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
            overlayCallback = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
            SetUpHandheld();
            UnityEngine.Debug.Log($"[Steam] Callbacks ready {achivCallback} {overlayCallback}!");
        }

        void SetUpHandheld() {
            isSteamdeck = IsSteamDeck();
        }

        /// <summary>
        /// Sets the achievement locally, then Save pushes it to Steam without being awaited.
        /// Exceptions are logged, not thrown.
        /// </summary>
        public void UnlockAchievement(string id) {
            try {
                if (!IsReady) {
                    UnityEngine.Debug.LogWarning("[Steam] Unlocking achivs failed. Steam not ready.");
                    return;
                }
                SteamUserStats.SetAchievement(id);
                Save().Forget();
            } catch (Exception e) {
                Log.Exception(e);
            }
        }

        async UniTask Save() {
            if (saving) {
                // Wait until another save finish
                await UniTask.WaitUntil(() => !saving);
            }
            saving = true;
            // StoreStats is retried once per frame until Steam accepts the request.
            while (!SteamUserStats.StoreStats()) {
                await UniTask.Yield();
            }
            saving = false;
        }

        void OnAchievementStored(UserAchievementStored_t pCallback) {
            // Callbacks for other game ids are ignored.
            if ((ulong) gameID != pCallback.m_nGameID) {
                return;
            }
            // A max progress of 0 marks a plain unlock; otherwise the callback reports progress
            // toward a stat-based achievement.
            if (pCallback.m_nMaxProgress == 0) {
                Log.Info($"[ACH] {pCallback.m_rgchAchievementName} unlocked!");
            } else {
                Log.Info(
                    $"[ACH] {pCallback.m_rgchAchievementName} progressed ({pCallback.m_nCurProgress}/{pCallback.m_nMaxProgress})");
            }
        }

        void OnGameOverlayActivated(GameOverlayActivated_t callback) {
            try {
                Log.Info($"[Steam] Overlay activation: {callback.m_bActive}");
                // Input devices are reset whenever the overlay is opened or closed.
                InputService.ResetInputDevices();
            } catch (Exception e) {
                Log.Exception(e);
            }
        }

        public void Wishlist() {
            SteamFriends.ActivateGameOverlayToStore(
                new AppId_t((uint) Settings.platformsConfig.SteamWishlistAppId),
                EOverlayToStoreFlag.k_EOverlayToStoreFlag_None
            );
        }

        public override void OnDestroy() {
            achivCallback = null;
            overlayCallback = null;
        }

        /// <summary>
        /// Shown only on a handheld device. The field is centered horizontally at the height from
        /// GetYPosition, with a width of 100 and a height of 20.
        /// </summary>
        public void ShowInputKeyboard(ExternalKeyboardType type, ExternalKeyboardPosition position) {
            try {
                if (!IsHandheldDevice()) {
                    return;
                }
                SteamUtils.ShowFloatingGamepadTextInput(
                    TranslateType(type),
                    Screen.width / 2,
                    GetYPosition(position),
                    100,
                    20
                );
            } catch (Exception e) {
                Log.Warning("[Steam] Failed to show input keyboard!");
                Log.Exception(e);
            }
        }

        int GetYPosition(ExternalKeyboardPosition position) {
            // Top puts the field at a quarter of the screen height and anything else at three
            // quarters, so a 1080-pixel screen gives 270 or 810.
            return position switch {
                ExternalKeyboardPosition.Top => Mathf.RoundToInt(Screen.height * 0.25f),
                _ => Mathf.RoundToInt(Screen.height * 0.75f),
            };
        }

        EFloatingGamepadTextInputMode TranslateType(ExternalKeyboardType type) {
            // Full maps to multi-line input, Numeric to numeric input, and anything else to
            // single-line input.
            return type switch {
                ExternalKeyboardType.Numeric => EFloatingGamepadTextInputMode.k_EFloatingGamepadTextInputModeModeNumeric,
                ExternalKeyboardType.Full => EFloatingGamepadTextInputMode.k_EFloatingGamepadTextInputModeModeMultipleLines,
                _ => EFloatingGamepadTextInputMode.k_EFloatingGamepadTextInputModeModeSingleLine
            };
        }

        bool IsSteamDeck() {
            // Checks run in order: the internal debug simulation forces true, the command-line key
            // forces false, and then Steam is asked. Any failure in that call counts as not a
            // Steam Deck.
            if (Build.InternalDebug && Build.simulateHandheld) {
                return true;
            }
            if (argsReader.HasKey(forceNoSteamdeckKey)) {
                return false;
            }
            try {
                return SteamUtils.IsSteamRunningOnSteamDeck();
            } catch (Exception e) {
                Log.Warning("[Steam] Failed to check if steam deck!");
                Log.Exception(e);
                return false;
            }
        }

        public bool IsHandheldDevice() => isSteamdeck;

    }

}
