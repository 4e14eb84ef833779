/*
 * Stores a localization key and resolves it through TextsGatekeeper on every read. HasText only
 * checks that a key is set, while IsNotNone delegates to the string extension.
 */
using System;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model {

	[Serializable]
	public class LocaText {

		[SerializeField]
		[AllowedNull]
		public string key;

		public string Text => TextsGatekeeper.GetText(key);
		public bool HasText => !string.IsNullOrEmpty(key);

		public string GetText() => Text;
		public override string ToString() => Text;

		/// <summary>
		/// Returns null instead of looking up text when the key counts as none.
		/// </summary>
		public string GetTextOrNull() {
			if (!IsNotNone()) {
				return null;
			}
			return GetText();
		}

		public bool IsNotNone() {
			return key.IsNotNone();
		}
	}
}
