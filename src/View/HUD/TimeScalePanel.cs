/*
 * Shows the pause label whenever the time scale is exactly zero, subscribing to
 * TimeScaleService.Scale only once the game reports ready.
 */
using TMPro;
using UniRx;
using UnityEngine;

namespace Rendania.View.HUD
{
    public class TimeScalePanel : GameMB
    {
        [SerializeField] private TMP_Text pauseText;

        private void Start()
        {
            CallWhenGameReady(SetUp);
        }

        private void SetUp()
        {
            TimeScaleService.Scale
                .Subscribe(UpdatePauseText)
                .AddTo(this);
        }

        private void UpdatePauseText(float speed)
        {
            // Any nonzero speed hides the label, including fractional ones such as 0.5.
            pauseText.SetActive(speed == 0);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(ref pauseText, "PauseText");
        }
    }
}
