/*
 * Shows an integer in a label, rewriting the text only when the value changes.
 */
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD
{
    public class CounterInt : MB
    {
        [SerializeField] private TMP_Text text;

        /// <summary>
        /// int.MinValue makes the first Set write, unless it is passed int.MinValue itself.
        /// </summary>
        private int current = int.MinValue;

        public void Set(int amount)
        {
            if (current == amount) return;
            
            text.text = amount.ToString();
            
            current = amount;
        }
        
        private void Reset()
        {
            this.EnsureComponent(text, out text);
        }
    }
}
