/*
 * Trend marker for the tracked-goods slot. It uses the combined amount and average of all tracked
 * goods, and recomputes on every tracking change as well as on the base class's schedule.
 */
using Rendania.Model;
using System;
using UniRx;

namespace Rendania.View.HUD
{
    public class TrackedGoodsTrendMarker : GoodsCategoryTrendMarker
    {
        public LocaText tooltipName;

        /// <summary>
        /// Calls the base Start first and then adds a refresh for each tracking change, so adding
        /// or removing a tracked good updates the marker without waiting for the next scheduled
        /// update.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            StoragePrefsService.OnTrackingChanged
                .Subscribe(_ => UpdateTrend())
                .AddTo(this);
        }

        protected override int GetAmount()
        {
            return TrendsService.GetTrackedAmount();
        }

        protected override int GetAverageAmount()
        {
            return TrendsService.GetTrackedAverageAmount(periodAverageTime);
        }

        protected override string GetDisplayName() => tooltipName.Text;
    }
}
