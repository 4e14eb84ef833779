/*
 * In-game controller contract exposing game services, cameras, the HUD canvas and game prefabs. It
 * also gives a WasLoaded flag, an OnGameStarted stream of bools and a cancellation token.
 */
using System;
using System.Threading;
using Rendania.Model;
using Rendania.Services;
using Rendania.View.Cameras;
using UnityEngine;

namespace Rendania.Controller
{
	public interface IGameController
	{
		public bool WasLoaded { get; }
		public IObservable<bool> OnGameStarted { get; }
		public IGameServices GameServices { get; }
		public CameraController CameraController { get; }
		public Camera MainCamera { get; }
		public Camera OverlayCamera { get; }
		public Canvas HUD { get; }
		public GamePrefabs GamePrefabs { get; }

		public CancellationToken GetToken();
	}
}
