/*
 * Lets a sibling Button be triggered by the back action: it registers with BackableService while
 * enabled, and Back clicks the button only when it is active and interactable.
 */
using Rendania.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania {
    [RequireComponent(typeof(Button))]
    public class BackableButton : GameMB, IBackable {
		private void OnEnable() => MB.BackableService.Register(this);
		private void OnDisable() => MB.BackableService.Unregister(this);
		public void Back() {
			if (button.gameObject.activeInHierarchy && button.interactable) {
				button.onClick.Invoke();
			}
		}

		private void Reset() => this.EnsureComponent(button, out button);

		[SerializeField] private Button button;
	}
}
