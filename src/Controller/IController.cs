/*
 * Top-level app controller contract. It provides scene-loading streams carrying ints, shared
 * services, settings, build data, prefabs and sounds. It also declares async scene loads returning
 * UniTask, a loading screen shown and hidden per owner object, error popups picked by
 * ErrorPopupMode, and a cancellation token.
 */
using System;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using System.Threading;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Sound;
using Rendania.Services;
using Rendania.Sound;

namespace Rendania.Controller
{
	public enum ErrorPopupMode
	{
		Loading,
		Validation,
		SavesIO
	}

	public interface IController
	{
		public IObservable<int> OnSceneLoadingStarted { get; }
		public IObservable<int> OnSceneLoadingTransition { get; }
		public IObservable<int> OnSceneLoadingFinished { get; }
		public IServices AppServices { get; }
		public Settings Settings { get; }
		public BuildData Build { get; }
		public Prefabs Prefabs { get; }
		public SoundReferences Sounds { get; }
		public ISoundsManager SoundsManager { get; }

		public UniTask LoadMenu();
		public UniTask LoadGame();
		public UniTask LoadWorldMap();
		public UniTask LoadIntro();
		public UniTask LoadIronmanCutscene();
		public UniTask LoadTransition();
		/// <summary>
		/// Both this call and HideLoadingScreen take an owner object, so a caller can pair its show
		/// and hide by passing the same object.
		/// </summary>
		public void ShowLoadingScreen(object owner);
		public void HideLoadingScreen(object owner);
		public void ShowErrorPopup(ErrorPopupMode mode);
		public CancellationToken GetToken();
	}
}
