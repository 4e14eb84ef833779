/*
 * Static helpers for recording footage. Rec toggles UI, cursor and in-game pointer visibility
 * together. Other members adjust the camera controller's settings, and the Command methods start
 * time-lapse camera shots through TimelapseRecordingDirector. The isRec flag keeps the toggle
 * state between calls. The pad speed fields cache the last controller speeds written through the
 * properties, so Rec can reapply them. Every UI switch goes through UIService under one shared
 * key.
 */
using DG.Tweening;
using Rendania.Model;
using Rendania.MVC.View;
using Rendania.Services;
using Rendania.Tools.Recording;
using Rendania.View;
using Rendania.View.Cameras;
using QFSW.QC;
using UnityEngine;

namespace Rendania.Tools.Runtime
{
	public class RecordingRuntimeTools : Serviceable
	{
		/// <summary>
		/// Passed to each UIService switch call in this class, so all four UI toggles use the same
		/// key.
		/// </summary>
		private static readonly string LockKey = "RecTools";

		/// <summary>
		/// Starts false, so the first parameterless Rec() call turns recording mode on.
		/// </summary>
		private static bool isRec;
		/// <summary>
		/// Last speeds written through the controller speed setters; zero means no speed was set,
		/// and RestorePadSpeeds skips that case.
		/// </summary>
		private static float padMoveSpeed;
		private static float padZoomSpeed;
		private static float padRotSpeed;

		private static CameraController CameraController => GameController.CameraController;

		public static void Rec() {
			isRec = !isRec;
			Rec(isRec);
		}

		/// <summary>
		/// true hides all UI, the in-game pointer and the cursor; false shows them again. Either
		/// way the cached pad speeds are reapplied afterwards.
		/// </summary>
		public static void Rec(bool isOn) {
			RenderAllUI = !isOn;
			InGamePointerActive = !isOn;
			CursorVisible = !isOn;

			RestorePadSpeeds();
		}

		private static void RestorePadSpeeds() {
			// Reapplying goes through the setter, which writes the same value back into the cache,
			// so the cache stays unchanged.
			if (padMoveSpeed != 0) ControllerMovememntSpeed = padMoveSpeed;
			if (padZoomSpeed != 0) ControllerZoomSpeed = padZoomSpeed;
			if (padRotSpeed != 0) ControllerRotationSpeed = padRotSpeed;
		}

		public static bool TweenUpdateMode { set => DOTween.defaultTimeScaleIndependent = value; }
		/// <summary>
		/// Each UIService switch receives the negation of the value, so EnableHUD = false passes
		/// true.
		/// </summary>
		public static bool EnableHUD { set => UIService.SwitchHUD(LockKey, !value); }
		/// <summary>
		/// Reads true only when vSyncCount is exactly 1; a count of 2 reads as false, and setting
		/// true always writes 1.
		/// </summary>
		public static bool VSync { get => QualitySettings.vSyncCount == 1; set => QualitySettings.vSyncCount = value ? 1 : 0; }
		public static bool EnableTooltips { set => UIService.SwitchTooltips(LockKey, !value); }
		public static bool EnableWorldTooltips { set => UIService.SwitchWorldTooltips(LockKey, !value); }
		public static bool EnableWorldUI { set => UIService.SwitchWorldUI(LockKey, !value); }


		/// <summary>
		/// Write-only; it fans one value out to the HUD, world UI, tooltip and world tooltip
		/// switches.
		/// </summary>
		public static bool RenderAllUI {
			set {
				EnableHUD = value;
				EnableWorldUI = value;
				EnableTooltips = value;
				EnableWorldTooltips = value;
			}
		}

		public static bool Fly { set => SwitchFlyCamera(value); }

		public static void ResetCamera() { CameraController.GetComponent<CameraReseter>().ResetCamera(); }

		public static bool CursorVisible { set => Cursor.visible = value; }
		public static bool InGamePointerActive { set => SwitchInGamePointer(value); }

		public static bool ControllerSupport {
			get => CameraController.controllerSupport;
			set => CameraController.controllerSupport = value;
		}

		/// <summary>
		/// Besides updating the controller, each speed setter caches its value for
		/// RestorePadSpeeds.
		/// </summary>
		public static float ControllerMovememntSpeed {
			get => CameraController.controllerSensitivity;
			set {
				padMoveSpeed = value;
				CameraController.controllerSensitivity = value;
			}
		}

		public static float ControllerZoomSpeed {
			get => CameraController.controllerZoomSensitivity;
			set {
				padZoomSpeed = value;
				CameraController.controllerZoomSensitivity = value;
			}
		}

		public static float ControllerRotationSpeed {
			get => CameraController.stickRotationSpeed;
			set {
				padRotSpeed = value;
				CameraController.stickRotationSpeed = value;
			}
		}

		public static Vector2 ZoomLimit {
			get => CameraController.ZoomLimit;
			set => CameraController.ZoomLimit = value;
		}

		[Command]
		public static void StartOrbitTimeLapse(float offsetX, float offsetY, float offsetZ, float orbitSpeed) {
			StartOrbitArcTimeLapse(offsetX, offsetY, offsetZ, orbitSpeed, 0);
		}

		/// <summary>
		/// Defaults: offsets (10, 16, -10), orbit speed 5 and zoom speed -2.
		/// </summary>
		[Command]
		public static void StartOrbitArcTimeLapse() { StartOrbitArcTimeLapse(10f, 16f, -10f, 5f, -2f); }

		[Command]
		public static void StartOrbitArcTimeLapse(float offsetX, float offsetY, float offsetZ, float orbitSpeed, float zoomSpeed) {
			TimeScaleService.Unpause(false);
			TimelapseRecordingDirector.instance.StartOrbiting(offsetX, offsetY, offsetZ, orbitSpeed / 1000f, zoomSpeed / 1000f);
		}

		/// <summary>
		/// Defaults: yaw 0, pitch -4, initial height 4 and speed -0.1.
		/// </summary>
		[Command]
		public static void StartZoomTimeLapse() { StartZoomTimeLapse(0f, -4f, 4f, -0.1f); }

		[Command]
		public static void StartZoomTimeLapse(float yaw, float pitch, float initialHeight, float speed) {
			TimeScaleService.Unpause(false);
			TimelapseRecordingDirector.instance.StartZooming(yaw, initialHeight, pitch, speed);
		}

		private static void SwitchFlyCamera(bool value) { CameraController.debugFlying = value; }

		private static void SwitchInGamePointer(bool value) {
			// Pointer state changes through blackboard events with source "Debug": true emits a
			// release, false emits a lock.
			if (value) GameBlackboardService.OnPointerReleased.OnNext("Debug");
			else GameBlackboardService.OnPointerLocked.OnNext("Debug");
		}
	}
}
