/*
 * Plays the button sound whenever the linked ChargedButton emits OnCharged. AddTo ends the
 * subscription along with this component.
 */
using UniRx;

namespace Rendania.View {
	public class ChargedButtonSound : MB {

		public ChargedButton button;

		public void Start() {
			button.OnCharged.Subscribe(_ => SoundsManager.PlayButtonSound())
				.AddTo(this);
		}

		void Reset() {
			this.EnsureComponent(out button);
		}

	}
}
