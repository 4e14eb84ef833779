/*
 * Plays the shared button sound on every click. On pointer enter it can also play a mouseover
 * sound, then forwards the event to the button.
 */
namespace Rendania.Sound
{
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	[DisallowMultipleComponent]
	public class ButtonSound : MB, IPointerEnterHandler
	{
		public Button button;

		public bool playMouseoverSound;

		float lastEnabledTime;

		public void Start()
		{
			button.onClick.AddListener(MB.SoundsManager.PlayButtonSound);
		}

		void OnEnable()
		{
			// Unscaled time is used so the guard still works while game time is paused or scaled.
			lastEnabledTime = Time.unscaledTime;
		}

		void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
		{
			// Hover events within 0.1 seconds of enabling are ignored, so a button that appears
			// under the cursor stays silent.
			if (!playMouseoverSound || Time.unscaledTime < lastEnabledTime + .1f)
			{
				return;
			}
			if (!button.enabled)
			{
				return;
			}
			if (!button.interactable)
			{
				return;
			}
			MB.SoundsManager.PlayButtonMouseoverSound();
			button.OnPointerEnter(eventData);
		}

		void Reset()
		{
			this.EnsureComponent(button, out button);
		}
	}
}
