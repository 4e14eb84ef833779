using System;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View
{
    /// <summary>
    /// On/off switch on a plain Button: a click flips the state, shows it through the checkmark
    /// and reports the new state. SetUp sets the state without calling back.
    /// </summary>
    public class ToggleButton : MB
    {
        [SerializeField] Button button;
        [SerializeField] GameObject checkmark;

        bool isOn;
        Action<bool> callback;

        void Start()
        {
            button.onClick.AddListener(OnClick);
        }

        public void SetUp(bool isOn, Action<bool> callback)
        {
            SetUp(isOn, true, callback);
        }

        public void SetUp(bool isOn, bool interactable, Action<bool> callback)
        {
            this.isOn = isOn;
            this.callback = callback;
            SwitchButton(interactable);
            RefreshCheckmark();
        }

        /// <summary>
        /// Off, not clickable and with no callback.
        /// </summary>
        public void SetUpIntactive()
        {
            SetUp(false, false, null);
        }

        public bool IsOn() => isOn;

        public void SwitchButton(bool interactable)
        {
            button.interactable = interactable;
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
