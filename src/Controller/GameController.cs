/*
 * Bootstraps a game scene and keeps it as a single static instance. Awake keeps only the first
 * instance and creates the game services. It then loads them asynchronously once the meta
 * controller's services report loaded. During loading it holds the main controller's loading
 * screen as its own owner, and it releases the screen after the game-started event fires. That
 * event carries true for a new game. A scene load starting elsewhere clears IsGameActive, and
 * destroying the registered instance tears the services down and restores the time scale.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Services;
using Rendania.View.Cameras;
using UniRx;
using UnityEngine;


namespace Rendania.Controller
{
    public class GameController : MB, IGameController
    {
        public static IGameController Instance { get; private set; }
        public static bool IsGameActive { get; private set; }
        public bool WasLoaded => !MB.GameSaveService.IsNewGame();
        public IObservable<bool> OnGameStarted => gameStartedSubject;
        public IGameServices GameServices { get; private set; }
        public Camera MainCamera
        {
            get => refs.mainCamera;
            set => refs.mainCamera = value;
        }
        public Camera OverlayCamera
        {
            get => refs.overlayCamera;
            set => refs.overlayCamera = value;
        }
        public CameraController CameraController => refs.cameraController;
        public Canvas HUD => refs.HUD;
        public GamePrefabs GamePrefabs => refs.prefabs;

        private GameControllerReferences refs;
        private Subject<bool> gameStartedSubject = new();
        

        public void Awake()
        {
            // A duplicate destroys its own object and skips all setup, so the first instance stays
            // in charge.
            if (!EnforceSingleton())
                return;

            PrepareForEvents();
            InitReferences();
            CreateServices();
            TryInitServices()
                .Forget();
        }


        /// <summary>
        /// Any scene load started by the main controller marks the game inactive.
        /// </summary>
        private void PrepareForEvents() =>
            MB.Controller.OnSceneLoadingStarted.Subscribe(_ => IsGameActive = false)
                .AddTo(this);

        private bool EnforceSingleton()
        {
            if (Instance != null && !Instance.Equals(this))
            {
                Destroy(gameObject);
                return false;
            }

            Log.Info("[Game] Game is active");
            Instance = this;
            IsGameActive = true;
            return true;
        }

        private void InitReferences()
        {
            refs = GetComponent<GameControllerReferences>();
        }

        private void CreateServices()
        {
            GameServices = new GameServices();
            GameServices.CreateServices();
        }

        /// <summary>
        /// Cancellation, such as the object being destroyed during the wait, is swallowed silently.
        /// Asset loading failures show the validation popup and rethrow the wrapped exception.
        /// Anything else shows the loading popup and is logged.
        /// </summary>
        private async UniTaskVoid TryInitServices()
        {
            try
            {
                await InitServices();
            }
            catch (OperationCanceledException) 
            {
            }
            catch (AssetLoadingException e)
            {
                MB.Controller.ShowErrorPopup(ErrorPopupMode.Validation);
                throw e.nested;
            }
            catch (Exception e)
            {
                MB.Controller.ShowErrorPopup(ErrorPopupMode.Loading);
                Log.Exception(e);
            }
        }

        private async UniTask InitServices()
        {
            // If loading throws, the screen stays locked under this owner until OnDestroy releases
            // it.
            MB.Controller.ShowLoadingScreen(this);

            await WaitForMetaController();
            await GameServices.Load();

            StartGame();
            MB.Controller.HideLoadingScreen(this);
        }

        private void OnDestroy()
        {
            // Only the registered instance tears down shared state, so destroying a duplicate
            // leaves the active game untouched.
            if (!Instance.Equals(this))
                return;

            IsGameActive = false;
            Instance = null;
            MB.Controller.HideLoadingScreen(this);
            GameServices.Destroy();
            Time.timeScale = 1f;
        }

        private async UniTask WaitForMetaController() =>
            await UniTask.WaitUntil(() => MB.MetaController.MetaServices.Loaded, PlayerLoopTiming.Update, this.GetCancellationTokenOnDestroy());

        private void StartGame()
        {
            // WasLoaded is the negation of IsNewGame, so this emits true for a new game and false
            // for a loaded save.
            gameStartedSubject.OnNext(!WasLoaded);
            Log.Info("Loading completed");
        }

        public CancellationToken GetToken() => this.GetCancellationTokenOnDestroy();
    }
}
