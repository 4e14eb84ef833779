/*
 * Cycle-end experience panel: the slider shows exp out of targetExp, and two localized labels show
 * the exp gained this cycle and the current level. The cycle-end popup calls SetUp each time it is
 * shown, so the values reflect meta state at that moment.
 */
using Rendania.Model;
using Rendania.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class WorldCycleEndLevelPanel : WorldMB
    {
        [SerializeField] private TMP_Text gainedExp;
        [SerializeField] private TMP_Text level;
        [SerializeField] private Slider progressBar;

        public void SetUp()
        {
            SetUpProgressBar();
            SetUpTexts();
        }

        private void SetUpProgressBar()
        {
            // The maximum is set before the value because a Unity Slider clamps its value to the
            // current range; setting the value first could clip it against the old maximum.
            progressBar.maxValue = MB.MetaStateService.Level.targetExp;
            progressBar.value = MB.MetaStateService.Level.exp;
        }

        private void SetUpTexts()
        {
            gainedExp.text = GetText("WorldUI_CycleEnd_GainedExp", MB.MetaStateService.Economy.currentCycleExp);
            level.text = GetText("WorldUI_CycleEnd_Level", MB.MetaStateService.Level.level);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(progressBar, out progressBar, "ExpBar");
            this.EnsureComponent(level, out level, "LevelHeader");
            this.EnsureComponent(gainedExp, out gainedExp, "GainedExp");
        }
    }
}
