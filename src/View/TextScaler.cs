/*
 * Scales a TMP text's font size, minimum and maximum by the TextsSize preference. The original
 * sizes are captured in Start, so each new scale multiplies those values instead of compounding.
 * The factor stays 1, restoring the originals, unless unsupported UI sizes are allowed.
 */
using UniRx;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View
{
	[RequireComponent(typeof(TMP_Text))]
	[DisallowMultipleComponent]
	public class TextScaler : MB {

		[SerializeField] TMP_Text text;
		
		float initialFontSize;
		
		float initialFontSizeMin;
		
		float initialFontSizeMax;

		void Start() {
			SaveInitialScale();
			CallWhenControllerReady(SetUp);
		}

		void SaveInitialScale() {
			initialFontSizeMax = text.fontSizeMax;
			initialFontSizeMin = text.fontSizeMin;
			initialFontSize = text.fontSize;
		}

		void SetUp() {
			ClientPrefsService.TextsSize.Subscribe(AdjustScale).AddTo(this);
		}

		void AdjustScale(float scale) {
			var factor = GetFactor(scale);
			
			// For example, an initial maximum of 40 with scale 1.25 gives 50, and a later scale of
			// 1 returns it to 40.
			text.fontSizeMax = initialFontSizeMax * factor;
			text.fontSizeMin = initialFontSizeMin * factor;
			text.fontSize = initialFontSize * factor;
		}

		float GetFactor(float scale) {
			return !ClientPrefsService.AllowUnsupportedUISize.Value ? 1 : scale;
		}

		void Reset() {
			this.EnsureComponent(out text);
		}
	}
}
