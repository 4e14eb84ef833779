/*
 * Shows an integer in a label and resizes its background to fit the digit count, turning on
 * auto-sizing once the text is longer than maxDigits.
 */
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD
{
    public class CounterText : MB
    {
        [Header("Settings")]
        [SerializeField] private int   maxDigits = 4;
        [SerializeField] private float xOffset = 10;
        [SerializeField] private float xPerChar = 1;
        
        [SerializeField] private RectTransform bg;
        [SerializeField] private TMP_Text      text;

        private int current = int.MinValue;

        public void Set(int amount)
        {
            if (current == amount) return;
            
            text.text = amount.ToString();
            text.enableAutoSizing = text.text.Length > maxDigits;
            // Width is xPerChar times the text length clamped to 2..maxDigits, plus xOffset: with
            // the defaults, 7 gives 1*2+10=12 and 12345 gives 1*4+10=14; a minus sign counts as a
            // character.
            bg.SetWidth(xPerChar * GetResizeLenght() + xOffset);
            
            current = amount;
        }

        private int GetResizeLenght()
        {
            return Mathf.Clamp(text.text.Length, 2, maxDigits);
        }
        
        private void EditorSetUp()
        {
            this.EnsureComponent(bg, out bg);
            this.EnsureComponent(text, out text, "Text");
        }
    }
}
