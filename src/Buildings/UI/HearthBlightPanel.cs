/*
 * Shows the blight corruption state for a hearth. It displays a bar with the hearth's current
 * corruption rate, a second bar with the predicted corruption percentage, a counter of corruption
 * against the hearth's maximum HP, a summary text, and an alert trigger. SetUp stores the hearth
 * and refreshes at once. After that, Unity calls Update every frame while the panel is active, so
 * the values are polled from the blight and effects services. The alert tooltip callbacks are
 * registered once in Start and evaluated when the tooltip is shown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Rendania.View.HUD;
using Rendania.Model;

namespace Rendania.Buildings.UI
{
    public class HearthBlightPanel : GameMB
    {
        [SerializeField] Slider bar;
        [SerializeField] Slider predictedBar;
        [SerializeField] TMP_Text text;
        [SerializeField] TMP_Text barCounter;
        [SerializeField] SimpleTooltipRemoteTrigger corruptionAlertTrigger;
        [SerializeField] EffectSlot effect;

        Hearth hearth;

        void Start()
        {
            StartTriggers();
        }

        void StartTriggers()
        {
            corruptionAlertTrigger.SetUp(GetAlertTooltipName, GetAlertTooltipDesc);
        }

        public void SetUp(Hearth hearth)
        {
            this.hearth = hearth;
            // Calling Update directly fills the panel in the same frame, before the first Unity
            // Update call.
            Update();
            SetUpEffect();
        }


        void SetUpBar()
        {
            bar.value = hearth.GetCorruptionRate();
            predictedBar.value = GameMB.BlightService.GetPredictedPercentageCorruption();
            // Corruption is floored for the counter, so 37.8 is shown as 37 against the maximum
            // HP.
            barCounter.text = MB.RichTextService.GetRichRangeText(hearth.state.corruption.FloorToInt(), GameMB.EffectsService.GetHearthMaxHP());
        }

        /// <summary>
        /// The summary takes the active cyst count, corruption per minute rounded to an integer,
        /// and the predicted percentage formatted by the texts service.
        /// </summary>
        void SetUpText() => text.text = GetText("GameUI_HearthPanel_Blight_Summary",
            GameMB.BlightService.GetGlobalActiveCysts(),
            GameMB.BlightService.GetGlobalCorruptionPerMin().RoundToInt(),
            MB.TextsService.GetPercentage(GameMB.BlightService.GetPredictedPercentageCorruption().RoundToPerc()));

        void SetUpEffect() => effect.SetUp(MB.Settings.blightConfig.corruptionEffect);

        void Update()
        {
            SetUpBar();
            SetUpText();
            SetUpAlert();
        }

        string GetAlertTooltipName() => GetText("GameAlerts_Blight_Alert");
        /// <summary>
        /// Unlike the summary text, the description passes the unrounded per-minute value.
        /// </summary>
        string GetAlertTooltipDesc() => GetText("GameAlerts_Blight_Description", GameMB.BlightService.GetGlobalActiveCysts(), GameMB.BlightService.GetGlobalCorruptionPerMin());

        void SetUpAlert()
        {
            // The alert is visible only while the blight service predicts corruption.
            corruptionAlertTrigger.SetActive(GameMB.BlightService.IsCorruptionPredicted());
        }

        void EditorSetUp()
        {
            this.EnsureComponent(bar, out bar, "Bar");
            this.EnsureComponent(predictedBar, out predictedBar, "AppBar");
            this.EnsureComponent(barCounter, out barCounter, "AppBar/Counter");
            this.EnsureComponent(effect, out effect, "CorruptionPanel/Effect");
            this.EnsureComponent(corruptionAlertTrigger, out corruptionAlertTrigger, "CorruptionPanel/Alert");
        }

    }
}
