/*
 * Sets the scroll rect's sensitivity to the user's scroll preference times a per-device ratio from
 * the UI config. It recomputes whenever either the preference or the gamepad/mouse input state
 * changes.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Options
{
    [DisallowMultipleComponent]
    public class ScrollSensitivityAdjuster : MB
    {
        [SerializeField] private ScrollRect scrollRect;

        void Start()
        {
            ClientPrefsService.UIScrollSensitivity.Subscribe(_ => Adjust()).AddTo(this);
            InputService.IsGamepad.Subscribe(_ => Adjust()).AddTo(this);
        }

        void Adjust()
        {
            // E.g. a preference of 2 with a device ratio of 0.5 gives a sensitivity of 1.
            scrollRect.scrollSensitivity = ClientPrefsService.UIScrollSensitivity.Value * GetDeviceRatio();
        }

        float GetDeviceRatio()
        {
            if (!InputService.IsGamepad.Value) return Settings.uiConfig.mouseScrollSensitivityRatio;

            return Settings.uiConfig.gamepadScrollSensitivityRatio;
        }

        void Reset()
        {
            this.EnsureComponent(scrollRect, out scrollRect);
        }
    }
}
