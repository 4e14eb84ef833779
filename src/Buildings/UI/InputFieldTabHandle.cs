/*
 * Exposes the selection calls of one TMP input field, which it finds itself on Reset.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
	public class InputFieldTabHandle : MB
	{
		public TMP_InputField inputField;

		private void Reset()
		{
			this.EnsureComponent(ref inputField);
		}

		public void Select() => inputField.Select();

		public void FindSelectableOnDown() => inputField.FindSelectableOnDown();
	}
}
