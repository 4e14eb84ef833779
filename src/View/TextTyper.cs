/*
 * Reveals a text one character at a time, playing a typing sound on each step, after an initial
 * delay.
 */
using Cysharp.Threading.Tasks;
using System.Threading;
using TMPro;
using UnityEngine;
namespace Rendania.View {
	public class TextTyper : MB {

		[SerializeField] TMP_Text textMesh;
		[SerializeField] float charactersDelay = 0.05f;

		public async UniTask TypeText(string text, float delay, CancellationToken token) {
			textMesh.text = text;
			textMesh.maxVisibleCharacters = 0;

			await Tasks.DelaySec(delay, token);

			// The loop runs characterCount plus one times, so the final step shows every
			// character; for example, 3 characters take steps 0 to 3. It stops if another call
			// replaced the text, and completes at once if the object becomes inactive.
			for (int i = 0; i <= textMesh.textInfo.characterCount; i++) {
				if (textMesh.text != text) {
					return;
				}

				if (!ActiveInHierarchy) {
					SetRegularText(text);
					return;
				}



				textMesh.maxVisibleCharacters = i;
				SoundsManager.PlaySoundEffect(Sounds.TextTyping);
				await Tasks.DelaySec(charactersDelay, token);
			}
		}

		public void SetRegularText(string text) {
			textMesh.text = text;
			textMesh.maxVisibleCharacters = int.MaxValue;
		}

		void Reset() {
			this.EnsureComponent(out textMesh);
		}
	}
}
