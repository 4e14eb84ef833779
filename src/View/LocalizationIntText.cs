/*
 * Localized text whose entry is formatted with one fixed integer set in the inspector.
 */
using UnityEngine;

namespace Rendania.View
{
	[DisallowMultipleComponent]
	public class LocalizationIntText : LocalizationText
	{
		[SerializeField] int value;

		public override void SetText() {
            text.text = GetText(key, value);
        }

    }
}
