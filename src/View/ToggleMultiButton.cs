using System;
using UnityEngine;

namespace Rendania.View
{
    /// <summary>
    /// ToggleButton on a MultiButton: a left click flips the state, shows it through the checkmark
    /// and reports the new state, leaving right and middle clicks to other listeners. SetUp sets
    /// the state without calling back.
    /// </summary>
    public class ToggleMultiButton : MB
    {
        [SerializeField] MultiButton button;
        [SerializeField] GameObject checkmark;

        bool isOn;
        Action<bool> callback;

        void Start()
        {
            button.AddListener(OnClick);
        }

        public void SetUp(bool isOn, Action<bool> callback)
        {
            this.isOn = isOn;
            this.callback = callback;
            RefreshCheckmark();
        }

        void OnClick()
        {
            isOn = !isOn;
            RefreshCheckmark();
            callback?.Invoke(isOn);
        }

        void RefreshCheckmark()
        {
            checkmark.SetActive(isOn);
        }
    }
}
