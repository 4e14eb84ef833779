/*
 * Adds left, right and middle click sounds to a MultiButton, plus an optional hover sound. Each
 * click sound plays only when that button's callback count is above one. Hover is ignored for 0.1
 * seconds of unscaled time after enabling, and while the button is disabled or not interactable.
 * Otherwise hover plays the sound and forwards the event to the button.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.View {
	public class MultiButtonSound : GameMB, IPointerEnterHandler {

		public MultiButton button;
		public bool playMouseoverSound;

		float lastEnabledTime;


		public void Start() {
			button.AddListener(PlayLeftSound);
			button.AddRightListener(PlayRightSound);
			button.AddMiddleListener(PlayMiddleSound);
		}

		void OnEnable() {
			lastEnabledTime = Time.unscaledTime;
		}


		void Reset() {
			this.EnsureComponent(out button);
		}


		void PlayLeftSound() {
			if (button.ClickCallbacks <= 1) {
				return;
			}
			SoundsManager.PlayButtonSound();
		}

		void PlayRightSound() {
			if (button.RightClickCallbacks <= 1) {
				return;
			}
			SoundsManager.PlayButtonSound();
		}

		void PlayMiddleSound() {
			if (button.MiddleClickCallbacks <= 1) {
				return;
			}
			SoundsManager.PlayButtonSound();
		}


		void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) {
			if (!playMouseoverSound 
				|| Time.unscaledTime < lastEnabledTime + 0.1f
				|| !button.enabled 
				|| !button.interactable) {
				return;
			}

			SoundsManager.PlayButtonMouseoverSound();
			
			button.OnPointerEnter(eventData);
		}
	}
}
