/*
 * Tooltip for a resource deposit, anchored on the deposit view's UI parent. OnShow fills the
 * charges, the name and description, the gatherer huts that can work the deposit, the main product
 * and the chance-based extra products. Hut names are colored by whether each hut appears in
 * GameContentService.Buildings.
 */
using System.Collections.Generic;
using System.Text;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.MapObjects.Tooltips {
    public class ResourceDepositTooltip : MapObjectTooltip {
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text descText;
        [SerializeField] private TMP_Text chargesText;
        [SerializeField] private TMP_Text sourcesText;
        [SerializeField] private Slider chargesBar;
        [SerializeField] private GoodSlot mainProduct;
        [SerializeField] private List<GoodSlotChance> extraProducts;

        [Header("Colors")]
        [SerializeField] private Color availableSourceColor;
        [SerializeField] private Color nonAvailableSourceColor;

        private ResourceDeposit resource;

        public void Show(ResourceDeposit resource) {
            // Set before base.Show, which calls GetAnchor and so reads resource.
            this.resource = resource;
            base.Show(resource);
        }

        protected override void OnShow() {
            SetUpCharges();
            SetUpStaticTexts();
            SetUpSourcesText();
            SetUpMainProduct();
            SetUpExtraProducts();
        }

        private void SetUpStaticTexts() {
            nameText.text = resource.Model.displayName.Text;
            descText.text = resource.Model.Description;
        }

        private void SetUpCharges() {
            // The maximum comes from the deposit's state rather than its model, so the fraction
            // uses this deposit's own cap: 4 of 10 left gives 0.4.
            chargesBar.value = (float)resource.State.chargesLeft / resource.State.maxCharges;
            // GetText gets the key, followed by the charges left and the maximum.
            chargesText.text = GetText("GameUI_ResourceTooltip_Charges", resource.State.chargesLeft, resource.State.maxCharges);
        }

        private void SetUpMainProduct() {
            mainProduct.SetUp(resource.Model.production.ToGood());
        }

        private void SetUpExtraProducts() {
            int i = 0;
            // i tracks filled extra-product slots. HideRest receives the final count, so a deposit
            // with no extras passes 0.
            foreach (GoodRefChance goodChance in resource.Model.extraProduction) {
                GetOrCreate(extraProducts, i++).SetUp(goodChance);
            }

            HideRest(extraProducts, i);
        }

        private void SetUpSourcesText() {
            sourcesText.text = GetText("GameUI_ResourceTooltip_Sources", CreateSourcesText());
        }

        private string CreateSourcesText() {
            // The huts matrix is keyed by the model itself, not by a good name. A model with no
            // entry shows a dash.
            if (!DepositsService.HutsMatrix.ContainsKey(resource.Model)) {
                return "-";
            }

            StringBuilder builder = new StringBuilder();
            List<GathererHutModel> huts = DepositsService.HutsMatrix[resource.Model];
            for (int i = 0; i < huts.Count; i++) {
                // Builds <color=#RRGGBB>Name</color> for each hut, using
                // ColorUtility.ToHtmlStringRGB for six hex digits without alpha.
                builder.Append("<color=#" + GetOpenColorTag(huts[i]) + ">");
                builder.Append(huts[i].displayName.Text);
                builder.Append("</color>");
                // Commas go only between entries, with none after the last, so three huts give
                // A,B,C.
                if (i < huts.Count - 1) {
                    builder.Append(',');
                }
            }

            return builder.ToString();
        }

        private string GetOpenColorTag(GathererHutModel hut) {
            // A hut not in GameContentService.Buildings gets the unavailable color, and any other
            // hut gets the available one.
            if (!GameContentService.Buildings.Value.Contains(hut)) {
                return ColorUtility.ToHtmlStringRGB(nonAvailableSourceColor);
            }

            return ColorUtility.ToHtmlStringRGB(availableSourceColor);
        }

        protected override float GetShowDelay() {
            // Uses the same resourceDepositDelay setting as the natural resource and ore tooltips.
            return MB.Settings.tooltipsConfig.resourceDepositDelay;
        }

        protected override Transform GetAnchor() {
            return resource.View.UIParent;
        }

        #region Editor Setup

        protected override void EditorSetUp() {
            this.EnsureComponent(nameText, out nameText, "Content/Name");
            this.EnsureComponent(descText, out descText, "Content/Desc");
            this.EnsureComponent(sourcesText, out sourcesText, "Content/Sources");
            this.EnsureComponent(chargesText, out chargesText, "Content/Charges/Counter");
            this.EnsureComponent(chargesBar, out chargesBar, "Content/Charges/ProgressBar");
            this.EnsureComponent(mainProduct, out mainProduct, "Content/Slots/GoodSlot");
            this.EnsureArray(extraProducts, out extraProducts);
            base.EditorSetUp();
        }

        #endregion
    }
}
