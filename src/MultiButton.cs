/*
 * A UI Selectable that routes left, right and middle clicks, submit, hover and press-and-hold to
 * separate listener sets. OnPointerDown stamps the unscaled time for the pressed button. Update
 * fires that button's hold event once the press outlasts holdTime, then clears the stamp.
 * OnPointerUp clears the stamp, so a short press raises no hold. Click events come separately from
 * the EventSystem, so a long press released over the button can raise both hold and click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania
{
	public class MultiButton : Selectable, IPointerClickHandler, ISubmitHandler
	{
		/// <summary>
		/// Seconds a button must stay down before its hold event fires, measured in unscaled time
		/// so a zero timeScale does not stop it.
		/// </summary>
		private const float holdTime = 0.25f;
		private Button.ButtonClickedEvent onClick { get; set; } = new Button.ButtonClickedEvent();
		private Button.ButtonClickedEvent onRightClick { get; set; } = new Button.ButtonClickedEvent();
		private Button.ButtonClickedEvent onMiddleClick { get; set; } = new Button.ButtonClickedEvent();
		private Button.ButtonClickedEvent onHold { get; set; } = new Button.ButtonClickedEvent();
		private Button.ButtonClickedEvent onRightHold { get; set; } = new Button.ButtonClickedEvent();
		private Button.ButtonClickedEvent onMiddleHold { get; set; } = new Button.ButtonClickedEvent();
		private System.Action onPointerEnter { get; set; }
		private System.Action onPointerExit { get; set; }
		/// <summary>
		/// Each count moves by one on every Add or Remove call for that button, whether or not the
		/// UnityEvent held the callback.
		/// </summary>
		public int ClickCallbacks { get; private set; }
		public int RightClickCallbacks { get; private set; }
		public int MiddleClickCallbacks { get; private set; }
		/// <summary>
		/// Unscaled time of the pending press for each button; -1, or the initial 0, means no hold
		/// is pending, since Update only acts on positive values.
		/// </summary>
		private float lastLeftDown;
		private float lastRightDown;
		private float lastMiddleDown;

		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);

			// A non-interactable button records no press, so no hold can start from it.
			if (!interactable)
				return;

			if (eventData.button == PointerEventData.InputButton.Left)
			{
				lastLeftDown = Time.unscaledTime;
			}
			else if (eventData.button == PointerEventData.InputButton.Right)
			{
				lastRightDown = Time.unscaledTime;
			}
			else if (eventData.button == PointerEventData.InputButton.Middle)
			{
				lastMiddleDown = Time.unscaledTime;
			}
		}

		public override void OnPointerUp(PointerEventData eventData)
		{
			base.OnPointerUp(eventData);

			// Cleared without checking interactable, so releasing always cancels a pending hold.
			if (eventData.button == PointerEventData.InputButton.Left)
			{
				lastLeftDown = -1;
			}
			else if (eventData.button == PointerEventData.InputButton.Right)
			{
				lastRightDown = -1;
			}
			else if (eventData.button == PointerEventData.InputButton.Middle)
			{
				lastMiddleDown = -1;
			}
		}

		private void Update()
		{
			// Example: pressed at 10.0, the hold fires on the first frame after 10.25 and the
			// stamp resets to -1, so it fires once per press.
			if (lastLeftDown > 0 && Time.unscaledTime > lastLeftDown + holdTime)
			{
				lastLeftDown = -1;
				onHold.Invoke();
			}

			if (lastRightDown > 0 && Time.unscaledTime > lastRightDown + holdTime)
			{
				lastRightDown = -1;
				onRightHold.Invoke();
			}

			if (lastMiddleDown > 0 && Time.unscaledTime > lastMiddleDown + holdTime)
			{
				lastMiddleDown = -1;
				onMiddleHold.Invoke();
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (!interactable)
				return;

			if (eventData.button == PointerEventData.InputButton.Left)
			{
				LeftClicked();
			}
			else if (eventData.button == PointerEventData.InputButton.Right)
			{
				RightClicked();
			}
			else if (eventData.button == PointerEventData.InputButton.Middle)
			{
				MiddleClicked();
			}
		}

		private void LeftClicked()
		{
			onClick.Invoke();
		}

		private void RightClicked()
		{
			onRightClick.Invoke();
		}

		private void MiddleClicked()
		{
			onMiddleClick.Invoke();
		}

		/// <summary>
		/// Submit from keyboard or gamepad counts as a left click and skips the interactable check
		/// made in OnPointerClick.
		/// </summary>
		public void OnSubmit(BaseEventData eventData)
		{
			LeftClicked();
		}

		public void AddListener(UnityEngine.Events.UnityAction callback)
		{
			ClickCallbacks++;
			onClick.AddListener(callback);
		}

		public void AddRightListener(UnityEngine.Events.UnityAction callback)
		{
			RightClickCallbacks++;
			onRightClick.AddListener(callback);
		}

		public void AddMiddleListener(UnityEngine.Events.UnityAction callback)
		{
			MiddleClickCallbacks++;
			onMiddleClick.AddListener(callback);
		}

		public void AddPointerEnterListener(System.Action callback)
		{
			// Hover callbacks are plain delegates, so a callback added twice runs twice; with none
			// added, the null-conditional invoke does nothing.
			onPointerEnter += callback;
		}

		public void AddPointerExitListener(System.Action callback)
		{
			onPointerExit += callback;
		}

		public void RemoveListener(UnityEngine.Events.UnityAction callback)
		{
			ClickCallbacks--;
			onClick.RemoveListener(callback);
		}

		public void RemoveRightListener(UnityEngine.Events.UnityAction callback)
		{
			RightClickCallbacks--;
			onRightClick.RemoveListener(callback);
		}

		public void RemoveMiddleListener(UnityEngine.Events.UnityAction callback)
		{
			MiddleClickCallbacks--;
			onMiddleClick.RemoveListener(callback);
		}

		/// <summary>
		/// Hold listeners are not counted in the Callbacks properties.
		/// </summary>
		public void AddHoldListener(UnityEngine.Events.UnityAction callback)
		{
			onHold.AddListener(callback);
		}

		public void AddRightHoldListener(UnityEngine.Events.UnityAction callback)
		{
			onRightHold.AddListener(callback);
		}

		public void AddMiddleHoldListener(UnityEngine.Events.UnityAction callback)
		{
			onMiddleHold.AddListener(callback);
		}

		public void RemoveHoldListener(UnityEngine.Events.UnityAction callback)
		{
			onHold.RemoveListener(callback);
		}

		public void RemoveRightHoldListener(UnityEngine.Events.UnityAction callback)
		{
			onRightHold.RemoveListener(callback);
		}

		public void RemoveMiddleHoldListener(UnityEngine.Events.UnityAction callback)
		{
			onMiddleHold.RemoveListener(callback);
		}

		/// <summary>
		/// The base call runs Selectable's highlight transition before the hover listeners are
		/// notified.
		/// </summary>
		public override void OnPointerEnter(PointerEventData eventData)
		{
			base.OnPointerEnter(eventData);
			onPointerEnter?.Invoke();
		}

		public override void OnPointerExit(PointerEventData eventData)
		{
			base.OnPointerExit(eventData);
			onPointerExit?.Invoke();
		}
	}
}
