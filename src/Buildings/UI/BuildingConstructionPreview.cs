/*
 * Fills a preview of what a building needs before it can stand: construction time text, one slot
 * per required good, and a height sized to the number of goods. The preview hides itself when the
 * building needs neither goods nor construction time.
 */
namespace Rendania.Buildings.UI
{
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using Rendania.View;
    using Rendania.View.HUD;

    public class BuildingConstructionPreview : MB
    {
        [SerializeField] TMP_Text timeText;
        [SerializeField] SimpleVerticalResizer resizer;
        [SerializeField] List<GoodSlot> goods;

        BuildingModel building;


        public void SetUp(BuildingModel building)
        {
            this.building = building;

            SetUpTime();
            SetUpGoods(goods, building.requiredGoods);
            SetUpSize();

            SetActive(ShouldBeActive());
        }

        private void SetUpTime()
        {
            timeText.text = GetConstuctionTime();
        }

        private void SetUpSize()
        {
            resizer.Resize(building.requiredGoods.Length);
        }

        private string GetConstuctionTime()
        {
            // Buildings that need no construction show a dash instead of a timer.
            if (!building.RequiresConstruction) return "-";

            // The reciprocal of the per-second construction rate is the total seconds; a rate of
            // 0.05 gives 20 seconds, rounded to an int before formatting.
            return RichTextService.GetMinSecTimer(Mathf.RoundToInt(1f / building.constructionPerSec));
        }

        private bool ShouldBeActive()
        {
            return building.requiredGoods.Length > 0 || building.RequiresConstruction;
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(timeText, out timeText, "Time");
            this.EnsureComponent(resizer, out resizer);
            EnsureArray(goods, out goods);
        }
    }
}
