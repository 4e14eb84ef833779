/*
 * When texts change after loading has finished, awaits a state save, requests loading from the
 * save, and then reloads the game scene so the new language applies.
 */
using Cysharp.Threading.Tasks;
using UniRx;

namespace Rendania.View {
	public class LanguageGameReloader : GameMB {


		void Start() {
			TextsService.OnTextsChanged
				.Subscribe(_ => ReloadScene())
				.AddTo(this);
		}

		void ReloadScene() {
			if (!TextsService.Loaded) {
				return;
			}

			ReloadSceneAsync().Forget();
		}

		async UniTaskVoid ReloadSceneAsync() {
			await StateService.SaveState();
			GameSaveService.RequestLoading();

			Controller.LoadGame().Forget();
		}

	}
}
