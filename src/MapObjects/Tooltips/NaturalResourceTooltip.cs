/*
 * Tooltip for a natural resource. OnShow fills the charges bar and counter, the name and
 * description, the camps that can harvest the resource, the main product slot and one chance slot
 * per extra product. Camp names are wrapped in rich-text color tags, one color for camps in
 * GameContentService.Buildings and another for the rest. Show must set resource before the base
 * Show, which reads it through GetAnchor.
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
    public class NaturalResourceTooltip : MapObjectTooltip {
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

        private NaturalResource resource;

        public void Show(NaturalResource resource) {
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
            descText.text = resource.Model.description.Text;
        }

        private void SetUpCharges() {
            // The bar gets the fraction of charges left. The cast to float stops integer division
            // from truncating, so 3 of 8 left gives 0.375.
            chargesBar.value = (float)resource.State.chargesLeft / resource.Model.charges;
            // GetText receives the key, then the charges left and the total, in that order.
            chargesText.text = GetText("GameUI_ResourceTooltip_Charges", resource.State.chargesLeft, resource.Model.charges);
        }

        private void SetUpMainProduct() {
            mainProduct.SetUp(resource.Model.production.ToGood());
        }

        private void SetUpExtraProducts() {
            int i = 0;
            // i counts the extra products written. With two entries, slots 0 and 1 are set up and
            // HideRest is called with 2.
            foreach (GoodRefChance goodChance in resource.Model.extraProduction) {
                GetOrCreate(extraProducts, i++).SetUp(goodChance);
            }

            HideRest(extraProducts, i);
        }

        private void SetUpSourcesText() {
            sourcesText.text = GetText("GameUI_ResourceTooltip_Sources", CreateSourcesText());
        }

        private string CreateSourcesText() {
            StringBuilder builder = new StringBuilder();
            List<CampModel> camps = ResourcesService.CampsMatrix[resource.Model.RefGoodName];
            for (int i = 0; i < camps.Count; i++) {
                // Each name becomes <color=#RRGGBB>Name</color>. The hex digits come from
                // ColorUtility.ToHtmlStringRGB, which leaves out alpha.
                builder.Append("<color=#" + GetOpenColorTag(camps[i]) + ">");
                builder.Append(camps[i].displayName.Text);
                builder.Append("</color>");
                // A comma with no space goes only between entries, so two camps give A,B. An empty
                // list gives an empty string.
                if (i < camps.Count - 1) {
                    builder.Append(',');
                }
            }

            return builder.ToString();
        }

        private string GetOpenColorTag(CampModel camp) {
            // A camp counts as available when it is in GameContentService's current Buildings
            // collection.
            if (!GameContentService.Buildings.Value.Contains(camp)) {
                return ColorUtility.ToHtmlStringRGB(nonAvailableSourceColor);
            }

            return ColorUtility.ToHtmlStringRGB(availableSourceColor);
        }

        protected override float GetShowDelay() {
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
