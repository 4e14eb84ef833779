/*
 * Root of the world map scene, kept as a single static instance. Awake creates the world services
 * and loads them once the meta services report loaded. Meanwhile it holds the main controller's
 * loading screen under this owner. The camera, camera controller and narrative refs come from
 * serialized fields. Destroying the registered instance releases the screen and destroys the
 * services.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model.Narration;
using Rendania.Services.World;
using Rendania.View.Cameras;
using UnityEngine;


namespace Rendania.Controller
{
    public class WorldController : MB, IWorldController
    {
        [SerializeField] private Camera mainCamera;
        [SerializeField] private WorldRefs refs;
        [SerializeField] private WorldCameraController cameraController;
        
        public static IWorldController Instance { get; private set; }
        public IWorldServices WorldServices { get; private set; }
        public Camera MainCamera => mainCamera;
        public WorldCameraController CameraController => cameraController;
        public WorldRefs Refs => refs;
        public void Awake()
        {
            // A duplicate destroys itself and never creates or loads world services.
            if (!EnforceSingleton())
                return;

            InitServices()
                .Forget();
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

        private async UniTask InitServices()
        {
            WorldServices = new WorldServices();
            WorldServices.CreateServices();
            MB.Controller.ShowLoadingScreen(this);

            // World loading depends on the meta services, which in turn wait for the app services.
            await WaitForMetaController();
            await WorldServices.Load();

            MB.Controller.HideLoadingScreen(this);
            Log.Info("World map loading completed");
        }

        private void OnDestroy()
        {
            // Only the registered instance releases the screen and destroys services. A destroyed
            // duplicate returns here.
            if (!Instance.Equals(this))
                return;
            
            Instance = null;
            // Releasing here also covers a destroy that happens before loading finishes.
            MB.Controller.HideLoadingScreen(this);
            WorldServices.Destroy();
        }

        private async UniTask WaitForMetaController() =>
            await UniTask.WaitUntil(
                () => MB.MetaController.MetaServices.Loaded, PlayerLoopTiming.Update, GetDestroyToken());
    }
}
