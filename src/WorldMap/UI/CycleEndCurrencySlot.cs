/*
 * For one meta currency at the end of a cycle, shows how much was gained this cycle, how much was
 * spent on capital upgrades unlocked this cycle and what is left. Hovering the slot opens the
 * shared good tooltip for the currency's good. SetUp stores the model that both the counters and
 * the tooltip read.
 */
using Rendania.Model;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class CycleEndCurrencySlot : WorldMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] Image icon;
        [SerializeField] TMP_Text gained;
        [SerializeField] TMP_Text spent;
        [SerializeField] TMP_Text left;
        [SerializeField] TooltipSettingsOverride tooltipSettings;

        MetaCurrencyModel model;
        bool showingTooltip;

        public void SetUp(MetaCurrencyModel model)
        {
            this.model = model;

            SetUpIcon();
            SetUpCounters();
            SetActive(true);
        }

        void SetUpIcon() =>
            icon.sprite = model.Icon;

        void SetUpCounters()
        {
            var spent = SumSpentCurrency();
            var gained = MB.MetaEconomyService.GetCycleAmount(model);
            var total = MB.MetaEconomyService.GetAmount(model);

            this.gained.text = gained.ToString();
            // Left is this cycle's gain minus this cycle's spending, followed by the overall
            // amount in parentheses. For example, gained 50, spent 20 and total 130 show "30
            // (130)". The difference goes negative when spending exceeds this cycle's gain.
            left.text = $"{gained - spent} ({total})";
            this.spent.text = spent.ToString();
        }

        /// <summary>
        /// Adds up, over every upgrade unlocked in the current cycle, each price entry paid in this
        /// slot's currency. An upgrade with two entries in this currency counts both, and with no
        /// unlocked upgrades the sum is zero.
        /// </summary>
        int SumSpentCurrency()
        {
            var amount = 0;
            foreach (var upgradeName in MB.MetaStateService.Capital.currentCycleUnlockedUpgrades)
            {
                var upgrade = MB.Settings.GetCapitalUpgrade(upgradeName);
                foreach (var price in upgrade.price)
                    if (price.currency == model)
                        amount += price.amount;
            }

            return amount;
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            ShowTooltip();
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            HideTooltip();
        }

        void ShowTooltip()
        {
            showingTooltip = true;
            // The tooltip shows the currency's good in Default mode, using the settings from the
            // serialized override.
            GetTooltip()?.Show(RectTransform, tooltipSettings.settings, model.good, GoodTooltipMode.Default);
        }

        void HideTooltip()
        {
            GetTooltip()?.Hide(RectTransform);
            showingTooltip = false;
        }

        GoodTooltip GetTooltip() => MB.TooltipsService.Get<GoodTooltip>();

        void OnDisable()
        {
            // Closes the tooltip when this slot is disabled while it has the tooltip open.
            if (showingTooltip)
                HideTooltip();
        }

        void EditorSetUp()
        {
            EnsureComponent(tooltipSettings, out tooltipSettings);
            EnsureComponent(icon, out icon, "Icon");
            EnsureComponent(gained, out gained, "Gained");
            EnsureComponent(spent, out spent, "Spent");
            EnsureComponent(left, out left, "Left");
        }
    }
}
