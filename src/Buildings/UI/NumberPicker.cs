/*
 * A plus and minus counter kept between 0 and a maximum. The buttons step the value and report it
 * through the callback given to SetUp, while UpdateValue syncs the shown value from outside
 * without calling back. Start must run to wire up the buttons.
 */
using System;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Assertions;
using UnityEngine;

namespace Rendania.Buildings.UI
{
    public class NumberPicker : GameMB
    {
        [SerializeField] Button positiveButton;
        [SerializeField] Button negativeButton;
        [SerializeField] TMP_Text counter;

        int value;
        int maxValue;
        bool positiveInteractable = true;
        bool negativeInteractable = true;
        Action<int> onValueChanged;

        void Start()
        {
            positiveButton.onClick.AddListener(Increment);
            negativeButton.onClick.AddListener(Decrement);
        }

        public void SetUp(int value, int maxValue, Action<int> onValueChanged)
        {
            this.value = value;
            this.maxValue = maxValue;
            this.onValueChanged = onValueChanged;
            UpdateCounter();
            UpdateButtons();
        }

        public void UpdateValue(int newValue)
        {
            // Unchanged values are ignored, and onValueChanged is never invoked from this method.
            if (value == newValue)
                return;
            
            value = newValue;
            UpdateButtons();
            UpdateCounter();
        }

        public void SetInteractable(bool positive, bool negative)
        {
            positiveInteractable = positive;
            negativeInteractable = negative;
            UpdateButtons();
        }

        void Increment()
        {
            SetValue(value + 1);
        }

        void Decrement()
        {
            SetValue(value - 1);
        }

        void SetValue(int newValue)
        {
            // The range checks run only in assertion debug mode; otherwise the disabled buttons
            // are what keep the value in range.
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(newValue >= 0);
                Assert.IsTrue(newValue <= maxValue);
            }

            value = newValue;
            // The callback receives the new value before the buttons and counter refresh.
            onValueChanged(newValue);
            UpdateButtons();
            UpdateCounter();
        }

        private void UpdateButtons()
        {
            // The flags from SetInteractable combine with the bounds: with value 3 and maxValue 3
            // the plus button is disabled even when allowed, and at 0 the minus button is
            // disabled.
            positiveButton.interactable = positiveInteractable && value < maxValue;
            negativeButton.interactable = negativeInteractable && value > 0;
        }

        private void UpdateCounter()
        {
            counter.text = value.ToString();
        }

        void EditorSetUp()
        {
            EnsureComponent(positiveButton, out positiveButton, "PositiveButton");
            EnsureComponent(negativeButton, out negativeButton, "NegativeButton");
            EnsureComponent(counter, out counter, "Counter");
        }
    }
}
