/*
 * Camera director for timelapse recording that runs only in debug mode; otherwise it deactivates
 * itself. In debug mode it waits until the game is ready, sets the static instance, saves its pose
 * and polls a hotkey each frame that toggles directing. Starting configures the virtual cameras if
 * needed, restores the pose, starts a per-frame camera update, enables the brain, blocks pausing,
 * turns off post-processing on the main camera and places the target on the selected building or
 * the first hearth. Stopping undoes these steps, and StartOrbiting and StartZooming set the
 * parameters and begin directing if it is not already running.
 */
using System;
using System.Linq;
using Cinemachine;
using Rendania.Buildings.UI;
using UniRx;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace Rendania.Tools.Recording
{
    public class TimelapseRecordingDirector : GameMB
    {
        public enum TimelapseType
        {
            Orbit,
            Zoom
        }

        /// <summary>
        /// Set only by SetUp in debug mode, and null otherwise.
        /// </summary>
        public static TimelapseRecordingDirector instance;

        [SerializeField]
        private TimelapseType type;
        [Header("Settings")]
        [SerializeField]
        private float orbitSpeed = 0.01f;
        [SerializeField]
        private float zoomSpeed = 0.01f;
        [SerializeField]
        private Vector3 offset = new Vector3(0, 12, -12);
        [Header("Refs")]
        [SerializeField]
        private Transform target;
        [SerializeField]
        private CinemachineBrain brain;
        [SerializeField]
        private CinemachineVirtualCamera orbiterCamera;
        [SerializeField]
        private CinemachineVirtualCamera zoomerCamera;

        /// <summary>
        /// Both are null until SwitchVirtualCameras runs.
        /// </summary>
        CinemachineOrbitalTransposer orbiter;
        CinemachineTransposer zoomer;
        bool isDirecting;
        IDisposable recordingRoutine;
        Pose initialPose;

        void Start()
        {
            if (MB.IsDebugMode)
            {
                CallWhenGameReady(SetUp);
            }
            else
            {
                // Outside debug mode SetUp never runs, so no hotkey polling is ever subscribed.
                SetActive(false);
            }
        }

        void SetUp()
        {
            instance = this;
            SaveInitialPose();
            MB.RXService.EveryUpdate().Subscribe(_ => SelfUpdate()).AddTo(this);
            // AddTo ties the update subscription to destruction, not deactivation, so the hotkey
            // is still polled while this object is inactive.
            SetActive(false);
        }

        void SelfUpdate()
        {
            if (MB.InputService.WasTriggered(MB.InputConfig.TimelapsRecordMode, false))
            {
                SwitchDirecting();
            }
        }

        void SwitchDirecting()
        {
            if (isDirecting)
            {
                StopDirecting();
            }
            else
            {
                StartDirecting();
            }
        }

        void StartDirecting()
        {
            // RestoreInitialPose reads orbiter, which is only assigned by SwitchVirtualCameras, so
            // the cameras are configured here when no scripted call has done it yet.
            if (orbiter == null)
            {
                SwitchVirtualCameras();
            }
            // Each run starts from the saved pose with the orbit angle at 0.
            RestoreInitialPose();
            recordingRoutine = MB.RXService.EveryUpdate().Subscribe(_ => UpdateCamera()).AddTo(this);
            isDirecting = true;
            brain.enabled = true;
            SwitchTimeLock(true);
            SwitchMainPP(false);
            target.position = GetRecordingTarget();            
            UpdateCamera();
            SetActive(true);
        }

        void StopDirecting()
        {
            // Disposing stops the per-frame camera update. The routine field keeps the disposed
            // subscription until the next start replaces it.
            recordingRoutine?.Dispose();
            brain.enabled = false;
            isDirecting = false;
            SwitchTimeLock(false);
            SwitchMainPP(true);
            SetActive(false);
        }

        void SwitchMainPP(bool isOn)
        {
            GameMB.GameController.MainCamera.GetUniversalAdditionalCameraData().renderPostProcessing = isOn;
        }

        void SwitchTimeLock(bool isLocked)
        {
            if (isLocked)
            {
                // The block is keyed by this object's name, and RemovePauseBlock uses the same
                // key.
                GameMB.EffectsService.BlockPause(name);
            }
            else
            {
                GameMB.EffectsService.RemovePauseBlock(name);
            }
        }

        void UpdateCamera()
        {
            switch (type)
            {
                case TimelapseType.Orbit:
                    UpdateOrbiting();
                    return;
                case TimelapseType.Zoom:
                    UpdateZooming();
                    return;
                default:
                    // Only the two TimelapseType values are handled; any other value throws.
                    throw new NotImplementedException(type.ToString());
            }
        }

        void UpdateOrbiting()
        {
            // Every frame resets x and z to offset, lowers the height by zoomSpeed per second and
            // advances the orbit axis by orbitSpeed per second, wrapping at 360. The height keeps
            // falling across runs and only StartOrbiting sets it again; with the defaults, y
            // starts at 12 and drops by 0.01 each second.
            orbiter.m_FollowOffset = new Vector3(offset.x, orbiter.m_FollowOffset.y - zoomSpeed * Time.deltaTime, offset.z);
            orbiter.m_XAxis.Value = (orbiter.m_XAxis.Value + orbitSpeed * Time.deltaTime) % 360;
        }

        void UpdateZooming()
        {
            // Same height decrease as orbiting, with no rotation.
            zoomer.m_FollowOffset = new Vector3(offset.x, zoomer.m_FollowOffset.y - zoomSpeed * Time.deltaTime, offset.z);
        }

        Vector3 GetRecordingTarget()
        {
            if (BuildingPanel.currentBuilding != null)
            {
                return BuildingPanel.currentBuilding.Center;
            }

            return GetMainHearthCenter();
        }

        Vector3 GetMainHearthCenter()
        {
            // Enumerable.First throws if there are no hearths.
            return GameMB.BuildingsService.Hearths.Values.First().Center;
        }

        /// <summary>
        /// These values replace the inspector settings. If directing is already running, the
        /// cameras switch at once without restoring the pose.
        /// </summary>
        public void StartOrbiting(float offsetX, float offsetY, float offsetZ, float orbitSpeed, float zoomSpeed)
        {
            this.orbitSpeed = orbitSpeed;
            this.zoomSpeed = zoomSpeed;

            Log.Info($"[Rec] Timelaps with orbit speed {orbitSpeed} & zoom speed {zoomSpeed}");

            offset = new Vector3(offsetX, offsetY, offsetZ);
            type = TimelapseType.Orbit;
            SwitchVirtualCameras();
            orbiter.m_FollowOffset = offset;

            if (!isDirecting)
            {
                StartDirecting();
            }
        }

        public void StartZooming(float offsetX, float offsetY, float offsetZ, float zoomSpeed)
        {
            this.zoomSpeed = zoomSpeed;

            offset = new Vector3(offsetX, offsetY, offsetZ);
            type = TimelapseType.Zoom;
            SwitchVirtualCameras();
            zoomer.m_FollowOffset = offset;

            if (!isDirecting)
            {
                StartDirecting();
            }
        }

        void SwitchVirtualCameras()
        {
            // Both components are looked up on every call, including in inactive children.
            orbiter = orbiterCamera.GetComponentInChildren<CinemachineOrbitalTransposer>(true);
            zoomer = zoomerCamera.GetComponentInChildren<CinemachineTransposer>(true);

            orbiterCamera.enabled = type == TimelapseType.Orbit;
            zoomerCamera.enabled = type == TimelapseType.Zoom;
            orbiter.enabled      = type == TimelapseType.Orbit;
            zoomer.enabled       = type == TimelapseType.Zoom;
        }

        void SaveInitialPose()
        {
            // The director's own transform is captured once, in SetUp.
            initialPose = new Pose(transform.position, transform.rotation);
        }

        void RestoreInitialPose()
        {
            transform.position = initialPose.position;
            transform.rotation = initialPose.rotation;
            orbiter.m_XAxis.Value = 0;
        }

        void EditorSetUp()
        {
            this.EnsureComponent(target       , out target       , "TimelapsTarget"         );            
            this.EnsureComponent(orbiterCamera, out orbiterCamera, "TimelapsOrbiter"        );            
            this.EnsureComponent(zoomerCamera , out zoomerCamera , "TimelapsZoomer"         );            
            this.EnsureComponent(brain        , out brain        , "Rotator/TimelapsCamera" );
        }
    }
}
