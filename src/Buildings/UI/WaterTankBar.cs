/*
 * Shows how much of one water type is stored against the total tank capacity, as a text counter
 * and a bar tinted with the water's color.
 */
#nullable enable
using Rendania.Model;
using Rendania.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public class WaterTankBar : GameMB
    {
        [SerializeField] TMP_Text tankCounter = null!;
        [SerializeField] Image bar = null!;

        public void SetUp(WaterModel water)
        {
            SetUpConter(water);
            SetUpBar(water);
        }

        void SetUpConter(WaterModel water)
        {
            tankCounter.text =
                GetText("GameUI_ExtractorPanel_TankCapacity",
                RainpunkService.CountWaterLeft(water),
                RainpunkService.CountTanksCapacity(water)
                );
        }

        void SetUpBar(WaterModel water)
        {
            bar.color = water.color;
            bar.fillAmount = GetBarFillRate(water);
        }

        float GetBarFillRate(WaterModel water)
        {
            var waterLeft = RainpunkService.CountWaterLeft(water);
            var capacity = RainpunkService.CountTanksCapacity(water);

            // More water than capacity fills the bar. This check also returns 1 when capacity is 0
            // but some water remains.
            if (waterLeft > capacity)
                return 1f;

            // With no capacity to divide by, the bar is empty and the division below is skipped.
            if (capacity == 0)
                return 0f;

            // Reached only with capacity above zero, e.g. 30 left of 120 gives 0.25.
            return (float)waterLeft / capacity;
        }

        void EditorSetUp()
        {
            this.EnsureComponent(out tankCounter, "Label/Text");
            this.EnsureComponent(out bar, "Fill");
        }
    }
}
