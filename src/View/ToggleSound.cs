/*
 * Plays the button sound on every toggle value change, whichever way it flips.
 */
using UnityEngine.UI;

namespace Rendania.View {
	public class ToggleSound : GameMB {

		public Toggle toggle;

		public void Start() {
			toggle.onValueChanged.AddListener(PlaySound);
		}

		void PlaySound(bool value) {
			SoundsManager.PlayButtonSound();
		}

		void Reset() {
			this.EnsureComponent(out toggle);
		}
	}
}
