/*
 * Localized text that fills in the display string of a keybind for the current input device, and
 * refreshes on device switches when hotUpdate is set.
 */
using Rendania.Services;
using UnityEngine;
using UniRx;

namespace Rendania.View {
	[DisallowMultipleComponent]
	public class LocalizationKeybindText : LocalizationText {
		[SerializeField] KeybindType keybind;

		[SerializeField] bool hotUpdate;

		/// <summary>
		/// OnEnable refreshes the binding only after a first SetText. The base class defers that
		/// first call until texts are loaded.
		/// </summary>
		bool initialzied = false;

		void Start() {
			if (!hotUpdate) {
				return;
			}

			InputService.IsGamepad
				.SkipLatestValueOnSubscribe()
				.Subscribe(_ => SetText())
				.AddTo(this);
		}

		public override void SetText() {
			text.text = GetText(key, InputService.GetControlDisplayString(keybind));
			
			initialzied = true;
		}


		protected void OnEnable() {
			if (!initialzied) {
				return;
			}
			SetText();
		}

	}
}
