/*
 * Each time it is enabled, waits for RXService.TimerFrame(1) and then tints the text with the
 * button's normal or disabled color according to interactable; later interactable changes are not
 * followed.
 */
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Utils
{
    public class TMPColorFixer : MB
    {
        [SerializeField] private TMP_Text text;
        [SerializeField] private Button button;

        private void OnEnable()
        {
            RXService.TimerFrame(1).Subscribe(_ => AdjustColor()).AddTo(this);
        }

        private void AdjustColor()
        {
            text.color = button.interactable ? button.colors.normalColor : button.colors.disabledColor;
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(text, out text);
            this.EnsureComponent(button, out button);
        }
    }
}
