/*
 * Shows whether one good's stock is rising, dropping or flat, as an icon with a hover tooltip.
 * SetUp stores the good, computes the trend right away and then starts a repeating timer that
 * recomputes it. Each recompute reads the current amount and the average over periodAverageTime
 * from TrendsService, caches both, and swaps the sprite. The tooltip prints the cached pair, so
 * its numbers are at most one timer tick old.
 */
using Rendania.Model;
using Rendania.View.UI;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;

namespace Rendania.View.HUD
{
    public class GoodTrendMarker : GameMB
    {
        [SerializeField] private Sprite dropSprite;
        [SerializeField] private Sprite stagnationSprite;
        [SerializeField] private Sprite riseSprite;
        /// <summary>
        /// Until GameTime reaches this value, the marker shows stagnation whatever the amounts are.
        /// </summary>
        [SerializeField] private float minSecToShow = 60;
        [SerializeField] private float periodAverageTime = 10 * 60;
        /// <summary>
        /// The smallest gap between the current amount and the average that counts as a trend.
        /// Smaller gaps show stagnation.
        /// </summary>
        [SerializeField] private int minDiffrenceForTrend = 4;
        [SerializeField] private Image icon;
        [SerializeField] private TooltipTrigger trigger;
        [SerializeField] private TooltipSettingsOverride tooltipSettings;

        private GoodModel good;

        private int currentAmount;
        private int periodAverage;

        private void Start()
        {
            // Both subscriptions are tied to this object's lifetime through AddTo, so they end
            // when it is destroyed.
            trigger.OnPointerEnter
                .Subscribe(OnPointerEnter)
                .AddTo(this);
            trigger.OnPointerExit
                .Subscribe(OnPointerExit)
                .AddTo(this);
        }


        public void SetUp(GoodModel good)
        {
            this.good = good;
            UpdateTrend();
            PrepareUpdate();
        }

        private void PrepareUpdate()
        {
            // Recomputes every 5 units of the interval, ignoring time scale, so the marker keeps
            // updating while the game is paused or sped up.
            MB.RXService.Interval(5, ignoreTimeScale: true)
            .Subscribe(_ => UpdateTrend())
            .AddTo(this);
        }

        private void OnPointerEnter(PointerEventData eventData)
        {
            MB.TooltipsService.Get<SimpleTooltip>()?.Show(
                RectTransform,
                good.displayName.Text,
                GetTooltipDesc(),
                tooltipSettings.settings);
        }

        private void OnPointerExit(PointerEventData eventData)
        {
            MB.TooltipsService.Get<SimpleTooltip>()?.Hide(RectTransform);
        }

        private void UpdateTrend()
        {
            UpdateValues();
            UpdateIndicator();
        }

        private void UpdateValues()
        {
            // Both values are cached here for GetTrendIcon and for the tooltip text.
            currentAmount = TrendsService.GetGoodAmount(good.Name);
            periodAverage = TrendsService.GetGoodAverageAmount(good.Name, periodAverageTime);
        }

        private void UpdateIndicator()
        {
            var icon = GetTrendIcon();
            this.icon.sprite = icon;
            // Hiding the Image when the sprite is null keeps an unassigned sprite field from
            // drawing as a blank box.
            this.icon.enabled = icon != null;
        }

        private Sprite GetTrendIcon()
        {
            if (GameTime < minSecToShow)
                return stagnationSprite;

            // For example, current 20 and average 18 differ by 2, which is below the default 4, so
            // the marker shows stagnation. Current 10 and average 18 differ by 8 and fall through
            // to the next check, which returns drop.
            if (Mathf.Abs(currentAmount - periodAverage) < minDiffrenceForTrend)
                return stagnationSprite;

            // A gap of zero never reaches this point, because it is always below the threshold
            // while the threshold is positive. The <= therefore only matters when
            // minDiffrenceForTrend is 0 or less.
            if (currentAmount <= periodAverage)
                return dropSprite;

            return riseSprite;
        }


        /// <summary>
        /// The localized template gets the current amount first and the period average second.
        /// </summary>
        private string GetTooltipDesc() => GetText("GameUI_GoodsHUD_CategoryTrends_TooltipDescription",
                currentAmount, periodAverage);

        private void EditorSetUp()
        {
            EnsureComponent(tooltipSettings, out tooltipSettings);
            EnsureComponent(icon, out icon);
            EnsureComponent(trigger, out trigger, parentsUp: 1);
        }
    }
}
