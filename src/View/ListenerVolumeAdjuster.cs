/*
 * Keeps the global AudioListener volume equal to the master volume preference. On focus changes,
 * the volume drops to zero while unfocused if mute-in-background is set.
 */
using UniRx;

namespace Rendania.View {
	public class ListenerVolumeAdjuster : GameMB {

		public void Start() {
			ClientPrefsService.MasterVolume
				.Subscribe(volume => UnityEngine.AudioListener.volume = volume)
				.AddTo(this);
		}

		void OnApplicationFocus(bool hasFocus) {
			if (Controller == null) {
				return;
			}
			UnityEngine.AudioListener.volume = GetVolume(hasFocus);
		}

		float GetVolume(bool hasFocus) {
			// For example, losing focus with mute on gives 0, and regaining focus restores
			// MasterVolume's current value.
			return !hasFocus && ClientPrefsService.MuteInBackground.Value
				? 0
				: ClientPrefsService.MasterVolume.Value;
		}

	}
}
