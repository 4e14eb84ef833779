/*
 * Localized text that uses handheldKey instead of key while a gamepad is the active input. With
 * hotUpdate set, it re-renders on every input switch; the current value is skipped, so only later
 * switches trigger SetText.
 */
using System;
using UnityEngine;
using UniRx;

namespace Rendania.View
{
	[DisallowMultipleComponent]
	public class LocalizationHandheldText : LocalizationText
	{
		[SerializeField] protected string handheldKey;
		
		[SerializeField] bool hotUpdate;

        void Start() {
			if (!hotUpdate) {
				return;
			}

			InputService.IsGamepad
				.SkipLatestValueOnSubscribe()
				.Subscribe(_ => SetText())
				.AddTo(this);
		}

        public override void SetText() {
            text.text = GetText(InputService.IsGamepad.Value ? handheldKey : key);
        }

    }
}
