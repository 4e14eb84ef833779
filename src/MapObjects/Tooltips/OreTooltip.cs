/*
 * Tooltip for an ore field. It shows the ore's charges, its name and description, the mines that
 * can work it, its display product and its extra products. Charges depend on mine upgrades: while
 * they are locked only the first charge tier counts, and once unlocked all tiers are summed. The
 * tooltip is anchored on the field's transform, but the ore is passed as the current map object,
 * so Hide must be called with the ore.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.MapObjects.Tooltips {
    public class OreTooltip : MapObjectTooltip {
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text descText;
        [SerializeField] private TMP_Text sourcesText;
        [SerializeField] private TMP_Text chargesText;
        [SerializeField] private Slider chargesBar;
        [SerializeField] private GoodSlot mainProduct;
        [SerializeField] private List<GoodSlotChance> extraProducts;

        [Header("Colors")]
        [SerializeField] private Color availableSourceColor;
        [SerializeField] private Color nonAvailableSourceColor;

        private Field field;
        private Ore ore;
        /// <summary>
        /// Shorthand for the current ore's model, valid only while ore is set.
        /// </summary>
        private OreModel Model => ore.Model;

        public void Show(Field field, Ore ore) {
            this.field = field;
            this.ore = ore;
            // Both fields must be set first, because the base Show calls GetAnchor, which reads
            // field.
            Show(ore);
        }

        protected override void OnShow() {
            SetUpCharges();
            SetUpStaticTexts();
            SetUpSourcesText();
            SetUpMainProduct();
            SetUpExtraProducts();
        }

        private void SetUpStaticTexts() {
            nameText.text = Model.displayName.Text;
            descText.text = Model.description.Text;
        }

        private void SetUpMainProduct() {
            mainProduct.SetUp(Model.displayProduct.ToGood());
        }

        private void SetUpExtraProducts() {
            int i = 0;
            foreach (GoodRefChance goodChance in Model.displayExtraProducts) {
                GetOrCreate(extraProducts, i++).SetUp(goodChance);
            }

            HideRest(extraProducts, i);
        }

        private void SetUpCharges() {
            int max = GetMaxCharges();
            int left = GetLeftCharges();

            // The bar's range is set to the raw maximum and its value to the raw count. The other
            // resource tooltips pass a fraction instead.
            chargesBar.maxValue = max;
            chargesBar.value = left;
            chargesText.text = GetText("GameUI_ResourceTooltip_BaseCharges", left, max);
        }

        private int GetMaxCharges() {
            if (!MB.MetaPerksService.AreMineUpgradesUnlocked()) {
                // Only tier 0 counts here. With mainCharges of [10, 5, 5], max is 10 while locked
                // and 20 once unlocked.
                return Model.mainCharges[0];
            }

            return Model.mainCharges.Sum();
        }

        private int GetLeftCharges() {
            if (!MB.MetaPerksService.AreMineUpgradesUnlocked()) {
                // Charges left follow the same split: tier 0 from the ore, or the sum of all tiers
                // in its state.
                return ore.GetMainAvailableChargesFor(0);
            }

            return ore.State.mainCharges.Sum();
        }

        private void SetUpSourcesText() {
            sourcesText.text = GetText("GameUI_ResourceTooltip_Sources", CreateSourcesText());
        }

        private string CreateSourcesText() {
            // A good with no entry in the mines matrix shows a dash instead of a list.
            if (!OreService.MinesMatrix.ContainsKey(Model.refGood.Name)) {
                return "-";
            }

            StringBuilder builder = new StringBuilder();
            List<MineModel> mines = OreService.MinesMatrix[Model.refGood.Name];
            for (int i = 0; i < mines.Count; i++) {
                // Same format as the other resource tooltips: a colored name per mine, with a
                // comma between names and none after the last.
                builder.Append("<color=#" + GetOpenColorTag(mines[i]) + ">");
                builder.Append(mines[i].displayName.Text);
                builder.Append("</color>");
                if (i < mines.Count - 1) {
                    builder.Append(',');
                }
            }

            return builder.ToString();
        }

        private string GetOpenColorTag(MineModel mine) {
            // Mines missing from GameContentService.Buildings get the unavailable color.
            if (!GameContentService.Buildings.Value.Contains(mine)) {
                return ColorUtility.ToHtmlStringRGB(nonAvailableSourceColor);
            }

            return ColorUtility.ToHtmlStringRGB(availableSourceColor);
        }

        protected override float GetShowDelay() {
            return MB.Settings.tooltipsConfig.resourceDepositDelay;
        }

        protected override Transform GetAnchor() {
            return field.transform;
        }

        #region Editor Setup

        protected override void EditorSetUp() {
            this.EnsureComponent(nameText, out nameText, "Content/Name");
            this.EnsureComponent(descText, out descText, "Content/Desc");
            this.EnsureComponent(sourcesText, out sourcesText, "Content/Sources");
            this.EnsureComponent(mainProduct, out mainProduct, "Content/Slots/GoodSlot");
            this.EnsureArray(extraProducts, out extraProducts);
            base.EditorSetUp();
        }

        #endregion
    }
}
