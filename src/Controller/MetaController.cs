/*
 * Persistent single-instance holder of the meta services, kept across scenes. Awake creates the
 * services and starts loading them. Loading first waits until the main controller's app services
 * report loaded, and it holds the loading screen under this owner meanwhile. Failures go to the
 * main controller's error popup, handled the same way as in the game controller. DestroyController
 * unregisters the instance, destroys its object and tears down the services.
 */
using System;
using Cysharp.Threading.Tasks.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Services;
using UnityEngine;


namespace Rendania.Controller
{
    public class MetaController : MB, IMetaController
    {
        public static IMetaController Instance { get; private set; }
        public IMetaServices MetaServices { get; private set; }

        public void Awake()
        {
            if (!EnforceSingleton())
                return;

            CreateServices();
            TryInitServices()
                .Forget();

            DontDestroyOnLoad(gameObject);
        }

        private bool EnforceSingleton()
        {
            // A second instance destroys itself and starts no loading.
            if (Instance != null && !Instance.Equals(this))
            {
                Destroy(gameObject);
                return false;
            }

            Instance = this;
            return true;
        }

        private void CreateServices()
        {
            MetaServices = new MetaServices();
            MetaServices.CreateServices();
        }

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
            MetaServices = new MetaServices();
            MetaServices.CreateServices();
            MB.Controller.ShowLoadingScreen(this);
            // Meta loading depends on the app services, so it never begins before the main
            // controller's services are loaded.
            await WaitForMainController();
            await MetaServices.Load();
            MB.Controller.HideLoadingScreen(this);

            OnServicesReady();
        }

        /// <summary>
        /// The condition is checked each Update, and the wait is cancelled when this object is
        /// destroyed. The caller's catch treats that cancellation as a silent stop.
        /// </summary>
        private async UniTask WaitForMainController() =>
            await UniTask.WaitUntil(
                () => MB.Controller.AppServices.Loaded, PlayerLoopTiming.Update, this.GetCancellationTokenOnDestroy());

        private void OnServicesReady()
        {
            Log.Info("Meta Services loading completed");
        }

        public void DestroyController()
        {
            // A call on an instance that is not the registered one does nothing.
            if (!Instance.Equals(this))
                return;
            
            Instance = null;
            Destroy(gameObject);
            MetaServices.Destroy();
        }
    }
}
