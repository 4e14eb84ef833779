/*
 * Plays the next clip from the assigned SoundRef on each click of the button. In assertion debug
 * mode, a missing button or sound is reported by object name before the listener is added.
 */
using Rendania.Model.Sound;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Rendania.View {
	public class SpecificButtonSound : GameMB {

		public Button button;
		public SoundRef sound;

		public void Start() {
			if (DebugModes.Assertions) {
				Assert.IsNotNull(button, $"{name} has no button assigned to it!");
				Assert.IsNotNull(sound, $"{name} has no sound assigned to it!");
			}

			button.onClick.AddListener(PlaySound);
		}

		void PlaySound() {
			SoundsManager.PlaySoundEffect(sound.GetNext());
		}

		void Reset() {
			this.EnsureComponent(out button);
		}


	}
}
