/*
 * Persistent root of the application, kept as a single static instance across scenes. Awake loads
 * build data and configures stack-trace logging. It then creates and loads the app services behind
 * the loading screen and sets up the settings content. Scene changes go through LoadScene, which
 * shows the loading screen and by default passes through the transition scene. It emits start,
 * transition and finished events carrying the target index before releasing the screen. The
 * loading screen is locked and released per owner object, so other controllers can hold it during
 * their own loading.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using Rendania.Model;
using UnityEngine.SceneManagement;
using Rendania.Services;
using Rendania.Model.Sound;
using Rendania.Model.Configs;
using Rendania.Sound;

namespace Rendania.Controller
{
    public class MainController : MonoBehaviour, IController
    {
        /// <summary>
        /// Build index of the intermediate scene that LoadScene passes through by default.
        /// </summary>
        const int transitionSceneIndex = 2;

        public static IController Instance { get; set; }
        public IObservable<int> OnSceneLoadingStarted => sceneLoadingStartedSubject;
        public IObservable<int> OnSceneLoadingTransition => sceneLoadingTransitionSubject;
        public IObservable<int> OnSceneLoadingFinished => sceneLoadingFinishedSubject;
        public Settings Settings => refs.settings;
        public Prefabs Prefabs => refs.prefabs;
        public SoundReferences Sounds => refs.sounds;
        public ISoundsManager SoundsManager => refs.soundsManager;
        public IServices AppServices { get; private set; }
        public BuildData Build { get; private set; }

        private ControllerReferences refs;

        private Subject<int> sceneLoadingStartedSubject = new();
        private Subject<int> sceneLoadingTransitionSubject = new();
        private Subject<int> sceneLoadingFinishedSubject = new();


        #region Init

        public void Awake()
        {
            if (!EnforceSingleton())
                return;

            // Build data must load first, because SetUpLogs, InitPlugins and LogHeader read its
            // fields.
            InitBuildData();
            SetUpLogs();
            // Not awaited, so the rest of Awake goes on while this waits for its yield.
            InitPlugins().Forget();

            // References must be set before InitServices and InitSettings, which reach the loading
            // screen and settings through them.
            InitReferences();
            LogHeader();
            InitServices().Forget();
            InitSettings();

            // Keeps this object alive across scene loads. A duplicate has already returned before
            // reaching here.
            DontDestroyOnLoad(gameObject);
        }

        private bool EnforceSingleton()
        {
            if (Instance != null && !Instance.Equals(this))
            {
                Destroy(gameObject);
                return false;
            }

            Instance = this;
            return true;
        }

        private void SetUpLogs()
        {
            Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.ScriptOnly);
            Application.SetStackTraceLogType(LogType.Warning, StackTraceLogType.ScriptOnly);
            Application.SetStackTraceLogType(LogType.Exception, StackTraceLogType.ScriptOnly);
            // Asserts and errors get script stack traces only in the editor or when the build
            // forces them, and none otherwise.
            Application.SetStackTraceLogType(LogType.Assert,
                Application.isEditor || Build.forceStacktrace ? StackTraceLogType.ScriptOnly : StackTraceLogType.None);
            Application.SetStackTraceLogType(LogType.Error,
                Application.isEditor || Build.forceStacktrace ? StackTraceLogType.ScriptOnly : StackTraceLogType.None);
        }
        
        private async UniTask InitPlugins()
        {
            await Tasks.Yield(GetToken());
            // Tweens ignore the time scale unless the build is an internal debug build with
            // animation recording on.
            DG.Tweening.DOTween.defaultTimeScaleIndependent = !Build.InternalDebug || !Build.recordingAnims;
        }

        private void InitReferences()
        {
            refs = GetComponent<ControllerReferences>();
        }

        private void LogHeader()
        {
            Log.Info(
                $"Version: {Application.version} " +
                $"Build Platform: {Build.platform} " +
                $"System: {GetSystemInfo()}");
        }

        private static string GetSystemInfo()
        {
            // If reading the operating system name throws, the header still logs, using Unknown.
            try
            {
                return SystemInfo.operatingSystem;
            }
            catch
            {
                return "Unknown";
            }
        }

        private void InitBuildData()
        {
            Build = BuildData.Load();
            DebugModes.Assertions = Build.assertionsEnabled;
            DebugModes.DeepLogs = Build.deepLogs;
        }

        private void InitSettings()
        {
            Settings.SetUpContent();
        }

        private async UniTaskVoid InitServices()
        {
            AppServices = new AppServices();
            AppServices.CreateServices(Build);

            ShowLoadingScreen(this);
            await AppServices.Load();

            // The 100 ms delay ignores the time scale, then the loading screen is released.
            await UniTask.Delay(100, true, PlayerLoopTiming.Update, GetToken());
            HideLoadingScreen(this);
            OnServicesReady();
        }

        private void OnDestroy()
        {
            Log.Info($"[Quit] OnDestroy - Main Controller");
            // Only the registered instance resets the time scale and destroys the services.
            if (!Instance.Equals(this))
                return;
            Time.timeScale = 1f;
            AppServices?.Destroy();
            Log.Info($"[Quit] OnDestroy - Main Controller - Completed");
        }

        private void OnServicesReady()
        {
            Log.Info("Loading completed");
        }

        #endregion

        #region Scenes Loading
        public async UniTask LoadMenu()
        {
            refs.loadingScreen.HideTips();
            await LoadScene(0);
            HideLoadingScreen(this);
        }

        public async UniTask LoadGame()
        {
            // Tips are shown only for game loads. The menu and world map loads hide them.
            refs.loadingScreen.ShowTips();
            await LoadScene(1);
        }

        public async UniTask LoadWorldMap()
        {
            refs.loadingScreen.HideTips();
            await LoadScene(3);
        }

        public async UniTask LoadIntro()
        {
            await LoadScene(4);
        }

        public async UniTask LoadIronmanCutscene()
        {
            await LoadScene(5);
        }

        public async UniTask LoadTransition()
        {
            // Loads the transition scene directly; passing false skips only the extra transition
            // load inside LoadScene.
            await LoadScene(transitionSceneIndex, false);
        }

        private async UniTask LoadScene(int index, bool useTransitionScene = true)
        {
            Log.Info($"[Scene] Loading scene {index}");

            ShowLoadingScreen(this);
            sceneLoadingStartedSubject.OnNext(index);
            // The yield and delay let start listeners and the loading screen react before any
            // scene swap. The delay ignores the time scale, so a zero time scale cannot stall it.
            await UniTask.Yield(GetToken());
            await UniTask.Delay(100, true, PlayerLoopTiming.Update, GetToken());

            // By default the current scene is first replaced by the transition scene and then by
            // the target. LoadTransition passes false because its target is already that scene.
            if (useTransitionScene)
                await SceneManager.LoadSceneAsync(transitionSceneIndex);

            sceneLoadingTransitionSubject.OnNext(index);
            await UniTask.Delay(100, true, PlayerLoopTiming.Update, GetToken());

            await SceneManager.LoadSceneAsync(index);

            // Listeners get the finished event only after the target scene's load operation
            // completes.
            sceneLoadingFinishedSubject.OnNext(index);
            await UniTask.Yield(GetToken());
            await UniTask.Delay(200, true, PlayerLoopTiming.Update, GetToken());

            HideLoadingScreen(this);

            Log.Info($"[Scene] Loading scene {index} completed");
        }

        #endregion

        #region Loading Screen

        public void ShowLoadingScreen(object owner)
        {
            Log.Info($"[Scene] {owner} requesting loading screen");
            // Every controller here releases with the same owner object it passed in, namely
            // itself.
            refs.loadingScreen.Lock(owner);
        }

        public void HideLoadingScreen(object owner)
        {
            Log.Info($"[Scene] {owner} releasing loading screen");
            // The release is skipped once the loading screen object reports it has been destroyed.
            if(!refs.loadingScreen.Destroyed)
                refs.loadingScreen.Release(owner);
        }

        public void ShowErrorPopup(ErrorPopupMode mode)
        {
            refs.errorPopup.Show(mode);
        }

        #endregion

        /// <summary>
        /// The token cancels when this object is destroyed, which ends the pending waits in
        /// LoadScene and InitServices.
        /// </summary>
        public CancellationToken GetToken() => this.GetCancellationTokenOnDestroy();
    }
}
