/*
 * Ties a Quantum Console instance to game input. While the console is open, the input service is
 * locked with this component as owner, and during an active game the camera's movement and zoom
 * locks are taken as well. All of these are released when the console closes. Setup waits until
 * the controller is ready and runs only in debug mode. It shows the canvas and console according
 * to the internal debug build flag, then checks every frame for the dev-console input to toggle
 * the console. Activation handlers are attached in OnEnable and detached in OnDisable, and both
 * steps are skipped outside debug mode or without a console.
 */
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.View;
using Rendania.View.Cameras;
using Rendania.View.HUD;
using Rendania.WorldMap;
using QFSW.QC;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Rendania.Tools.Runtime
{
	public class QuantumConsoleInputLocker : GameMB
	{
		[SerializeField] private QuantumConsole console;
		[SerializeField] private Canvas canvas;

		private void Start() { CallWhenControllerReady(SetUp); }

		private void SetUp()
		{
			if (!MB.IsDebugMode) return;

			canvas.enabled = MB.Controller.Build.InternalDebug;
			console.enabled = MB.Controller.Build.InternalDebug;

            // AddTo ties the per-frame subscription to this component's lifetime, so polling stops
            // once it is destroyed.
            MB.RXService.EveryUpdate().Subscribe(SelfUpdate).AddTo(this);
		}

		private void OnEnable() {
            if (!MB.IsDebugMode || console == null) return;

            console.OnActivate += LockInput;
            console.OnDeactivate += ReleaseInput;
		}

		private void OnDisable() {
            Log.Info("[Quit] OnDisable - Quantum");
            if (!MB.IsDebugMode || console == null) 
            {
                Log.Info("[Quit] OnDisable - Quantum - Completed");
                return;
            }

			console.OnActivate -= LockInput;
			console.OnDeactivate -= ReleaseInput;
            Log.Info("[Quit] OnDisable - Quantum - Completed");
        }


		private void LockInput() {
			MB.InputService.LockInput(this);
			// Camera locks are only touched during an active game, so outside one only the input
			// service is locked.
			if (!IsGameActive) return;

			GameController.CameraController.MovementLock.Lock(this);
			GameController.CameraController.ZoomLock.Lock(this);
		}

		private void ReleaseInput()
		{
			MB.InputService.ReleaseInput(this);
			if (!IsGameActive) return;

			GameController.CameraController.MovementLock.Release(this);
			GameController.CameraController.ZoomLock.Release(this);
		}

		private void SelfUpdate() { if (MB.InputService.WasTriggered(InputConfig.DevConsole, true)) SwitchConsole(); }

		private void SwitchConsole() { console.Toggle(); }

		/// <summary>
		/// Unity editor callback, run when the component is added or reset; it fills both
		/// references from the same GameObject.
		/// </summary>
		private void Reset() {
			console = GetComponent<QuantumConsole>();
			canvas = GetComponent<Canvas>();
		}
	}
}
