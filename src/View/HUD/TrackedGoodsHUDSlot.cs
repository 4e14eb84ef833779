/*
 * The "tracked goods" category slot. Instead of a category's goods, it lists the goods the player
 * chose to track. allGoods holds every tracked good and currentGoods holds the discovered subset.
 * Both start from the saved meta state and change as tracking starts or stops. The slot activates
 * when a good starts being tracked and deactivates once no discovered tracked good remains.
 */
using Rendania.Model;
using System.Linq;
using UniRx;

namespace Rendania.View.HUD
{
    public class TrackedGoodsHUDSlot : GoodsCategoryHUDSlot
    {
        protected override void SetUpIcon() { }

        protected override void SetUpGoodsLists()
        {
            // Copies the saved list, so later Add and Remove calls change only this slot's lists.
            allGoods = MB.MetaStateService.Gameplay.trackedGoods.ToList();
            currentGoods = allGoods.Where(StorageService.WasDiscovered).ToList();
        }

        protected override void PrepareForEvents()
        {
            base.PrepareForEvents();

            // The tracking event carries a good name. The two filters route it to the start or
            // stop handler according to the tracking state at the moment of the event.
            StoragePrefsService.OnTrackingChanged
                .Where(StoragePrefsService.IsTracked)
                .Subscribe(OnTrackingTrackingStarted)
                .AddTo(this);

            StoragePrefsService.OnTrackingChanged
                .WhereNot(StoragePrefsService.IsTracked)
                .Subscribe(OnTrackingTrackingStopped)
                .AddTo(this);
        }

        #region Events

        private void OnTrackingTrackingStarted(string goodName)
        {
            allGoods.Add(goodName);

            // A good that is not yet discovered is kept in allGoods only, so it is not shown.
            if (StorageService.WasDiscovered(goodName))
                currentGoods.Add(goodName);

            // Activates on any newly tracked good, even one that is not yet discovered.
            if (!ActiveSelf) Activate();
        }

        private void OnTrackingTrackingStopped(string goodName)
        {
            allGoods.Remove(goodName);
            currentGoods.Remove(goodName);

            // The check uses currentGoods, so a slot whose tracked goods are all undiscovered is
            // deactivated.
            if (currentGoods.Count == 0) Deactivate();
        }

        #endregion

        public override bool IsTracked(string goodName)
        {
            // Asks StoragePrefsService directly instead of checking the lists, so undiscovered
            // tracked goods also count.
            return StoragePrefsService.IsTracked(goodName);
        }
    }
}
