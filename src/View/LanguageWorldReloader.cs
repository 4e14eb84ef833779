/*
 * Reloads the world map whenever texts change after loading has finished, saving meta and world
 * state first. Unlike the game reloader, nothing here is awaited.
 */
using Cysharp.Threading.Tasks;
using UniRx;

namespace Rendania.View {
	public class LanguageWorldReloader : GameMB {

		void Start() {
			TextsService.OnTextsChanged
				.Subscribe(_ => ReloadScene())
				.AddTo(this);
		}

		void ReloadScene() {
			if (!TextsService.Loaded) {
				return;
			}

			ReloadSceneAsync();
		}

		void ReloadSceneAsync() {
			MetaStateService.SaveState();
			WorldStateService.SaveState();

			Controller.LoadWorldMap();
		}

	}
}
