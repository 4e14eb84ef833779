/*
 * Tooltip for a city field. It shows the given name, the biome label, a fixed icon and, when the
 * trade-routes meta perk is enabled, the biome's wanted goods. The trade-route elements are
 * toggled with the perk. The grid's vertical padding is then chosen by whether any good slots are
 * shown, and the grid is rebuilt over the slot list.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class WorldFieldCityTooltip : Tooltip
    {
        /// <summary>
        /// The two paddings are the vertical resize padding for the grid, used when goods are shown
        /// or when none are.
        /// </summary>
        [Header("Settings")]
        [SerializeField] private float defaultPadding = 85;
        [SerializeField] private float noTradeRoutesPadding = 35;
        /// <summary>
        /// Always used as the icon; SetUpIcon assigns it on every show.
        /// </summary>
        [SerializeField] private Sprite deafultIcon;
        [SerializeField] private Image icon;
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text labelText;
        [SerializeField] private Rendania.View.GridLayout gridLayout;
        [SerializeField] private List<WantedGoodSlot> wantedGoods;
        [Header("Manual Refs")]
        [SerializeField] private GameObject[] tradeRoutesElements;

        private string displayName;
        private BiomeModel biome;

        public void Show(RectTransform target, string displayName, BiomeModel biome, TooltipSettings settings)
        {
            this.displayName = displayName;
            this.biome = biome;

            SetUpTexts();
            SetUpIcon();
            SetUpSlots();
            AnimateShow(target, settings);
        }

        private void SetUpIcon() => icon.sprite = deafultIcon;


        private void SetUpTexts()
        {
            nameText.text = displayName;
            labelText.text = biome.displayName.Text;
        }

        /// <summary>
        /// With the perk off, index stays 0, so all goods slots and trade-route elements are hidden
        /// and the 35 padding applies. With the perk on and three goods, three slots show and 85
        /// applies. With the perk on but a biome with no goods, the elements still show while the
        /// padding falls back to 35.
        /// </summary>
        private void SetUpSlots()
        {
            var index = 0;
            if (AreTradeRoutesActive())
                foreach (var t in biome.wantedGoods)
                    this.GetOrCreate(wantedGoods, index++).SetUp(t);
            foreach (var tradeRoutesElement in tradeRoutesElements)
                tradeRoutesElement.SetActive(AreTradeRoutesActive());
            this.HideRest(wantedGoods, index);
            Resize(index);
        }

        private bool AreTradeRoutesActive() => MB.MetaPerksService.AreTradeRoutesEnabled();

        private void Resize(int activeGoods)
        {
            // The padding follows the number of goods shown, not the perk setting.
            gridLayout.SetYResizePadding(activeGoods > 0 ? defaultPadding : noTradeRoutesPadding);
            // Runs after HideRest, so the rebuild sees the final active or hidden state of every
            // slot.
            gridLayout.Rebuild(wantedGoods);
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(icon, out icon, "Content/Icon");
            this.EnsureComponent(nameText, out nameText, "Content/Name");
            this.EnsureComponent(labelText, out labelText, "Content/Label");
            this.EnsureComponent(gridLayout, out gridLayout, "Content/WantedGoods");
            this.EnsureArray(wantedGoods, out wantedGoods);
        }
    }
}
