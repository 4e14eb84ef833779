/*
 * Re-runs SetText on the linked LocalizationText on every TextsService text change.
 */
using UniRx;
using UnityEngine;

namespace Rendania.View {
	public class LocalizationTextRefresher : MB {
		[SerializeField] LocalizationText text;

		void Start() {
			TextsService.OnTextsChanged
				.Subscribe(_ => text.SetText())
				.AddTo(this);
		}

		void Reset() {
			this.EnsureComponent(out text);
		}
	}
}
