/*
 * Reloads the menu scene whenever texts change, ignoring changes that arrive before TextsService
 * reports Loaded.
 */
using Cysharp.Threading.Tasks;
using UniRx;

namespace Rendania.View {
	public class LanguageMenuReloader : MB {

		void Start() {
			TextsService.OnTextsChanged
				.Subscribe(_ => ReloadScene())
				.AddTo(this);
		}

		void ReloadScene() {
			if (!TextsService.Loaded) {
				return;
			}

			Controller.LoadMenu().Forget();
		}
	}
}
