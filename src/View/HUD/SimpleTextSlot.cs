using TMPro;
using UnityEngine;

namespace Rendania.View.HUD
{
    /// <summary>
    /// A slot that shows one line of text. SetUp also activates the slot.
    /// </summary>
    public class SimpleTextSlot : MB, ISlot
    {
        [SerializeField] TMP_Text text;

        public void SetUp(string text)
        {
            this.text.text = text;
            SetActive(true);
        }
    }
}
