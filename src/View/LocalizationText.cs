/*
 * Fills a TMP text from TextsService by key, optionally passing it through pronoun substitution. A
 * static flag shared by all instances records that the service has loaded. Instances that wake
 * after loading set their text immediately, while earlier ones register a loading callback.
 * Subclasses override SetText to change how the key is resolved.
 */
using System;
using TMPro;
using UnityEngine;
using Rendania.Services;

namespace Rendania.View
{
	[DisallowMultipleComponent]
	public class LocalizationText : MB
	{

		public string Key => key;

		[SerializeField] protected TMP_Text text = default;

		[SerializeField] protected string key = default;

		[SerializeField] bool usePronouns = false;

		static bool textServiceReady = false;


        void Awake() {
			if (textServiceReady) {
				SetText();
				return;
			}
			TextsService.AddLoadingCallback(ServiceReady);
        }

		void ServiceReady() {
			textServiceReady = true;
			SetText();
        }

		public virtual void SetText() {
			text.text = usePronouns ? TextsService.GetTextWithPronouns(GetText(key)): GetText(key);
        }

        void Reset() {
			this.EnsureComponent(out text);
		}

		void EditorUpdateText() {
			text.text = TextsGatekeeper.GetText(key);
			SetAsDirty(text);
		}

    }

	public class LocalizationString : Attribute
	{

	}
}
