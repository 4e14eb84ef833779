/*
 * World-space indicator pointing at the first altar, with a progress bar that drains as the
 * current season progresses. The indicator hides itself once the bar is empty. Left click focuses
 * the first altar unless building destruction mode is on, and right click dismisses the indicator.
 * Visibility is simply the GameObject's active flag.
 */
using System.Linq;
using Rendania.View.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.View
{
    public class AltarIndicator : GameMB
    {
        [SerializeField] MultiButton button;
        [SerializeField] Image progressBar;
        [SerializeField] WorldIndicator indicator;

        void Start()
        {
            SetUpButton();
        }

        void SetUpButton()
        {
            button.AddListener(OnLeftClicked);
            button.AddRightListener(OnRightClicked);
        }

        public void Show()
        {
            ResetProgressBar();
            SetUpIndicator();
            // Update is called directly so the bar already shows the correct fill before the first
            // frame renders.
            Update();

            SetActive(true);
        }

        void SetUpIndicator()
        {
            indicator.SetTarget(GetPos());
        }

        void Update()
        {
            UpdateProgressBar();
        }

        void ResetProgressBar()
        {
            progressBar.fillAmount = 1f;
        }

        void UpdateProgressBar()
        {
            // Fill is 1 minus season progress, so 0.75 progress leaves 0.25; at full progress it
            // reaches 0 and the indicator hides.
            var val = CalculateProgress();
            progressBar.fillAmount = val;

            if (val <= 0)
            {
                Hide();
            }
        }

        float CalculateProgress() => 1f - CalendarService.GetCurrentSeasonProgress();

        void OnLeftClicked()
        {
            if (ModeService.BuildingDestructionMode.Value) return;
            // First() needs at least one altar; the controller only shows the indicator when the
            // altar count is above zero.
            GameInputService.Focus(BuildingsService.Altars.First().Value, true);
        }

        void OnRightClicked()
        {
            Hide();
        }

        public void Hide()
        {
            SetActive(false);
        }

        Vector3 GetPos() => BuildingsService.Altars.First().Value.Center;

        public bool IsShown() => ActiveSelf;

        void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(indicator, out indicator);
            this.EnsureComponent(progressBar, out progressBar, "ProgressBar");
            // The indicator starts inactive until Show is called.
            SetActive(false);
        }
    }
}
