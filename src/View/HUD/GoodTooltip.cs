/*
 * Fills and shows the shared tooltip for a single good: name, description, a mode-dependent label
 * line, the current storage count, an optional icon and an optional footnote. Both public Show
 * overloads funnel into one private Show. A Good brings its own amount, while a bare GoodModel
 * uses amount 1. The private Show stores model, amount and mode in fields first, because the setup
 * helpers and label builders read them from there, then starts the base show animation. SetName
 * and SetDesc let callers overwrite the texts after Show.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Rendania.View.HUD
{
    public class GoodTooltip : Tooltip
    {
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text descText;
        [SerializeField] private TMP_Text labelText;
        [SerializeField] private GameObject storageParent;
        [SerializeField] private TMP_Text storageCoutner;
        [SerializeField] private GameObject footnoteParent;
        [SerializeField] private TMP_Text footnoteText;
        [SerializeField] private Image icon;

        private Model.GoodModel model;
        private int amount;
        /// <summary>
        /// Read as bit flags by HasFlag; None and Default are compared as exact values before any
        /// flag test.
        /// </summary>
        private GoodTooltipMode mode;

        public void Show(RectTransform target, TooltipSettings settings, Model.Good good, GoodTooltipMode mode = GoodTooltipMode.Default, string footnote = null)
        {
            this.Show(target, settings, MB.Settings.GetGood(good), good.amount, mode, footnote);
        }

        public void Show(RectTransform target, TooltipSettings settings, Model.GoodModel model, GoodTooltipMode mode = GoodTooltipMode.Default, string footnote = null)
        {
            // A model carries no amount, so 1 is used; with Sum mode the bracketed total then
            // equals the unit value.
            this.Show(target, settings, model, 1, mode, footnote);
        }

        private void Show(RectTransform target, TooltipSettings settings, Model.GoodModel model, int amount, GoodTooltipMode mode, string footnote = null)
        {
            this.model = model;
            this.amount = amount;
            this.mode = mode;

            // The fields must be assigned before these calls, since each one reads model, amount
            // or mode.
            SetUpTexts();
            SetUpAmount();
            SetUpIcon();
            SetUpFootnote(footnote);

            AnimateShow(target, settings);
        }

        private void SetUpTexts()
        {
            nameText.text = model.displayName.Text;
            descText.text = model.Description;
            labelText.text = GetLabel();
        }

        private void SetUpIcon()
        {
            // The icon is optional in the prefab; a missing Image just leaves it out.
            if (icon == null)
                return;

            icon.sprite = model.icon;
        }

        protected override float GetShowDelay()
        {
            return MB.Settings.tooltipsConfig.goodsDelay;
        }

        private void SetUpAmount()
        {
            // With no GameController the storage service is not consulted and the counter row
            // stays hidden.
            if (GameMB.GameController == null || !model.showStorageAmount)
            {
                storageParent.SetActive(false);
                return;
            }
            storageCoutner.text = GameMB.StorageService.GetAmount(model.Name).ToString();
            storageParent.SetActive(true);
        }

        private void SetUpFootnote(string footnote)
        {
            footnoteText.text = footnote;
            // A null or none footnote hides its row; the text is assigned either way.
            footnoteParent.SetActive(footnote.IsNotNone());
        }

        public void SetName(string name)
        {
            nameText.text = name;
        }

        public void SetDesc(string desc)
        {
            descText.text = desc;
        }

        /// <summary>
        /// Precedence: None gives no label; Default gives the trade value in an active game or the
        /// category otherwise; then Label, then BuyValue; anything else falls back to the sell
        /// value. Because HasFlag tests for any overlap, a mode holding both Label and BuyValue
        /// shows the category.
        /// </summary>
        private string GetLabel()
        {
            if (mode == GoodTooltipMode.None)
                return null;

            if (mode == GoodTooltipMode.Default)
                return GetDefaultLabel();

            if (HasFlag(GoodTooltipMode.Label))
                return model.category.displayName.Text;

            if (HasFlag(GoodTooltipMode.BuyValue))
                return GetBuyValueText();

            return GetSellText();
        }

        private string GetDefaultLabel()
        {
            if (GameMB.IsGameActive)
                return $"{GameMB.TradeService.GetValueInCurrency(model):n2} {MB.Prefabs.tradeCurrencyAlphaIconText}";
            else
                return model.category.displayName.Text;
        }

        private string GetBuyValueText()
        {
            // With Sum, the unit price is followed by the total for amount in brackets. For
            // example, a buy value of 2.5 and amount 4 give "2.50 (10.00)" plus the currency icon
            // text, in the current culture's n2 format.
            if (!HasFlag(GoodTooltipMode.Sum))
                return $"{GameMB.TradeService.GetBuyValueInCurrency(model):n2} {MB.Prefabs.tradeCurrencyAlphaIconText}";
            else
                return $"{GameMB.TradeService.GetBuyValueInCurrency(model):n2} ({GameMB.TradeService.GetBuyValueInCurrency(model)*amount:n2}) {MB.Prefabs.tradeCurrencyAlphaIconText}";
        }

        private string GetSellText()
        {
            if (!HasFlag(GoodTooltipMode.Sum))
                return $"{GameMB.TradeService.GetValueInCurrency(model):n2} {MB.Prefabs.tradeCurrencyAlphaIconText}";
            else
                return $"{GameMB.TradeService.GetValueInCurrency(model):n2} ({GameMB.TradeService.GetValueInCurrency(model) * amount:n2}) {MB.Prefabs.tradeCurrencyAlphaIconText}";
        }

        private bool HasFlag(GoodTooltipMode toCheck)
        {
            // True when any bit of toCheck is set in mode, not only when all of them are.
            return (mode & toCheck) != 0;
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(nameText, out nameText, "Name", 0);
            this.EnsureComponent(descText, out descText, "Desc", 0);
            this.EnsureComponent(labelText, out labelText, "Label", 0);
            this.EnsureComponent(icon, out icon, "IconParent/Icon", 0);
            EnsureComponent(footnoteParent, out footnoteParent, "Footnote", 0);
            this.EnsureComponent(footnoteText, out footnoteText, "Footnote/Text", 0);
            EnsureComponent(storageParent, out storageParent, "StorageCounter", 0);
            this.EnsureComponent(storageCoutner, out storageCoutner, "StorageCounter/Counter", 0);
        }
    }
}
