/*
 * Shows a header and a percentage read from a caller-supplied function, refreshed every frame
 * while active.
 */
using System;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD
{
    public class PercentageTooltip : GameMB
    {
        [SerializeField] private TMP_Text headerText;
        [SerializeField] private TMP_Text counterText;

        private Func<float> percSource;

        public void Show(string header, Func<float> percSource)
        {
            headerText.text = header;
            Show(percSource);
        }
        
        public void Show(Func<float> percSource)
        {
            this.percSource = percSource;
            // Update runs once here so the value is current before the object appears.
            Update();
            SetActive(true);
        }

        private void Update()
        {
            // P2 formats the fraction as a percent with two decimals, so 0.1234 becomes 12.34 % in
            // a culture-specific form.
            counterText.text = percSource().ToString("P2");
        }

        public void Hide()
        {
            SetActive(false);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(headerText, out headerText, "Header");
            this.EnsureComponent(counterText, out counterText, "Counter");
            SetActive(false);
        }
    }
}
