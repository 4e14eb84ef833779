/*
 * Shows a rise, drop or stagnation icon for a goods category by comparing the category's current
 * amount with its average over periodAverageTime seconds (600 by default). SetUp computes the
 * trend at once and then every 5 seconds; the tooltip shown on hover reads the values stored by
 * the last refresh. Subclasses can change the name and the amount sources by overriding the
 * virtual getters.
 */
using Rendania.Model;
using Rendania.Services;
using Rendania.View.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

namespace Rendania.View.HUD
{
    public class GoodsCategoryTrendMarker : GameMB
    {
        [SerializeField] private float minSecToShow = 60;
        [SerializeField] protected float periodAverageTime = 10 * 60;
        [SerializeField] private int minDiffrenceForTrend = 4;
        [SerializeField] private Sprite dropSprite;
        [SerializeField] private Sprite stagnationSprite;
        [SerializeField] private Sprite riseSprite;
        [SerializeField] private Image icon;
        [SerializeField] private TooltipTrigger             trigger;
        [SerializeField] private TooltipSettingsOverride     tooltipSettings;
        
        private GoodCategoryModel category;
        private int currentAmount;
        private int periodAverage;
        
        protected virtual void Start()
        {
            // Hover events from the trigger open and close the SimpleTooltip from TooltipsService;
            // the subscriptions end with this object.
            trigger.OnPointerEnter.Subscribe(OnPointerEnter).AddTo(this);
            trigger.OnPointerExit.Subscribe(OnPointerExit).AddTo(this);
        }

        public void SetUp(GoodCategoryModel category)
        {
            this.category = category;
            UpdateTrend();
            PrepareUpdate();
        }

        private void PrepareUpdate()
        {
            // Refreshes amount, average and icon every 5 seconds for as long as this object lives.
            RXService.Interval(5f, true).Subscribe(UpdateTrend).AddTo(this);
        }

        private void OnPointerEnter(PointerEventData eventData)
        {
            TooltipsService.Get<SimpleTooltip>()?
                .Show(RectTransform, GetDisplayName(), GetTooltipDesc(), GetTooltipFootnote(), tooltipSettings.settings);
        }

        protected virtual string GetDisplayName()
        {
            return category.displayName.Text;
        }

        private void OnPointerExit(PointerEventData eventData)
        {
            TooltipsService.Get<SimpleTooltip>()?
                .Hide(RectTransform);
        }

        protected void UpdateTrend()
        { 
            UpdateValues();
            UpdateIndicator();
        }

        private void UpdateValues()
        {
            currentAmount = GetAmount();
            periodAverage = GetAverageAmount();
        }
        protected virtual int GetAmount()
        {
            return TrendsService.GetCategoryAmount(category.Name);
        }
        protected virtual int GetAverageAmount()
        {
            return TrendsService.GetCategoryAverageAmount(category.Name, periodAverageTime);
        }

        private void UpdateIndicator()
        {
            Sprite sprite = GetTrendIcon();
            icon.sprite = sprite;
            // An unassigned sprite hides the icon instead of showing an empty image.
            icon.enabled = sprite != null;
        }
        
        private Sprite GetTrendIcon()
        {
            // During the first minSecToShow seconds of game time (60 by default) the marker always
            // reads as stagnation.
            if (GameTime < minSecToShow)
                return stagnationSprite;
            
            // Differences below minDiffrenceForTrend count as stagnation: with the default 4,
            // current 13 against average 15 is stagnation, while 20 against 15 is a rise.
            if (Mathf.Abs(currentAmount - periodAverage) < minDiffrenceForTrend)
                return stagnationSprite;
            
            // At this point the gap is at least the threshold, so equal values reach this line
            // only when the threshold is 0 or less.
            return currentAmount <= periodAverage ? dropSprite : riseSprite;
        }
        
        private string GetTooltipDesc()
        {
            return GetText("GameUI_GoodsHUD_CategoryTrends_TooltipDescription", currentAmount, periodAverage);
        }

        private string GetTooltipFootnote()
        {
            return GetText("GoodCategory_Desc", InputService.GetLMBText());
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(tooltipSettings, out tooltipSettings);
            this.EnsureComponent(icon, out icon);
            this.EnsureComponent(trigger, out trigger, null, 1);
        }
    }
}
