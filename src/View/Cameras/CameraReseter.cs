/*
 * Caches the starting world positions and rotations of the tracked transforms and restores them on
 * reset. A reset happens on a new (not loaded) game, when the camera-reset input is triggered and
 * when the perpendicular-camera preference changes. After restoring, it moves the camera
 * controller to the world origin and fires the camera-rotated event so listeners update.
 */
using UnityEngine;
using UniRx;

namespace Rendania.View.Cameras
{
    public class CameraReseter : GameMB
    {

        // Required refs
        [SerializeField] Transform cameraRotator;

        /// <summary>
        /// The cache is taken in Start, before any reset, so it holds the scene's initial
        /// placement; positions and rotations match toTrack by index.
        /// </summary>
        [SerializeField] Transform[] toTrack;
        Vector3[] positions;
        Quaternion[] rotations;

        void Start()
        {
            CacheTransform();
            CallWhenGameReady(SetUp);
        }

        void SetUp()
        {
            PrepareForEvents();

            // do nothing if loaded
            if (GameController.WasLoaded) return;

            ResetCamera();
        }

        void PrepareForEvents()
        {
            // Subscribed only after the game is ready; AddTo ends the subscription with this
            // component.
            ClientPrefsService.PerpendicularCamera
            .SkipLatestValueOnSubscribe()
            .Subscribe(_ => ResetCamera())
            .AddTo(this);
        }

        void CacheTransform()
        {
            positions = new Vector3[toTrack.Length];
            rotations = new Quaternion[toTrack.Length];
            for (int i = 0; i < toTrack.Length; i++)
            {
                positions[i] = toTrack[i].position;
                rotations[i] = toTrack[i].rotation;
            }
        }

        void Update()
        {
            if (InputService.WasTriggered(InputConfig.CameraReset))
                ResetCamera();
        }

        public void ResetCamera()
        {
            for (int i = 0; i < toTrack.Length; i++)
            {
                toTrack[i].position = positions[i];
                toTrack[i].rotation = rotations[i];
            }

            // make sure the camera is not twisted
            if (ClientPrefsService.PerpendicularCamera.Value)
            {
                // Only yaw is zeroed; pitch and roll are kept.
                cameraRotator.rotation = Quaternion.Euler(
                    cameraRotator.eulerAngles.x,
                    0,
                    cameraRotator.eulerAngles.z
                );
            }

            GameController.CameraController.transform.position = StateService.World.origin.ToWorld();
            GameBlackboardService.OnCameraRotated.OnNext(GameController.CameraController.CameraTransform);
        }

    }
}
