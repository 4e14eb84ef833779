/*
 * Stores the player's storage preferences in the meta gameplay state: tracked goods, which goods
 * have an active limit, the limit values and the grid view flag. Tracking and limit changes are
 * announced through two subjects carrying the good's name. Loading removes names of goods the
 * settings no longer contain. Activation and value are kept separately, so a value can stay stored
 * while its limit is inactive; GetActiveLimit combines the two.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using UniRx;

namespace Rendania.Services
{
    public class StoragePrefsService : GameService, IStoragePrefsService
    {
        public Subject<string> OnTrackingChanged { get; } = new Subject<string>();
        public Subject<string> OnLimitChanged { get; } = new Subject<string>();

        List<string> Tracked => Serviceable.MetaStateService.Gameplay.trackedGoods;
        
        List<string> LimitsActivation => Serviceable.MetaStateService.Gameplay.mainStoragesLimitsActivation;
        
        Dictionary<string, int> Limits => Serviceable.MetaStateService.Gameplay.mainStoragesLimits;

        protected override UniTask OnLoading()
        {
            RemoveOldBuildings();
            return base.OnLoading();
        }

        private void RemoveOldBuildings()
        {
            // Each filter is materialised with ToList first, because the list or dictionary being
            // filtered is modified inside the loop.
            foreach (var building in Tracked
                .Where(b => !Serviceable.Settings.ContainsGood(b))
                .ToList())
            {
                Tracked.Remove(building);
            }
            
            foreach (var building in LimitsActivation
                .Where(b => !Serviceable.Settings.ContainsGood(b))
                .ToList())
            {
                LimitsActivation.Remove(building);
            }

            foreach (var building in Limits.Keys.Where(b => !Serviceable.Settings.ContainsGood(b)).ToList())
            {
                Limits.Remove(building);
            }
        }

        public bool IsTracked(string goodName)
        {
            return Tracked.Contains(goodName);
        }

        public bool IsTracked(Good good)
        {
            return IsTracked(good.name);
        }

        /// <summary>
        /// Track and Untrack return early when the state already matches, so OnTrackingChanged
        /// fires only on a real change and no name is added twice.
        /// </summary>
        public void Track(Good good)
        {
            if (IsTracked(good)) return;
            Tracked.Add(good.name);
            OnTrackingChanged.OnNext(good.name);
        }

        public void Untrack(Good good)
        {
            if (!IsTracked(good)) return;
            Tracked.Remove(good.name);
            OnTrackingChanged.OnNext(good.name);
        }

        public bool IsLimitActive(string goodName)
        {
            return LimitsActivation.Contains(goodName);
        }

        /// <summary>
        /// Same early return as tracking: OnLimitChanged fires only when activation actually flips.
        /// </summary>
        public void EnableLimit(string goodName)
        {
            if (IsLimitActive(goodName)) return;
            LimitsActivation.Add(goodName);
            OnLimitChanged.OnNext(goodName);
        }

        public void DisableLimit(string goodName)
        {
            if (!IsLimitActive(goodName)) return;
            LimitsActivation.Remove(goodName);
            OnLimitChanged.OnNext(goodName);
        }

        public int GetLimit(string goodName)
        {
            return Limits.GetSafe(goodName);
        }

        /// <summary>
        /// An inactive limit reads as 0 even when a value is stored. Example: 50 stored but
        /// disabled gives 0.
        /// </summary>
        public int GetActiveLimit(string goodName)
        {
            return IsLimitActive(goodName) ? GetLimit(goodName) : 0;
        }

        /// <summary>
        /// Writing a value also syncs activation: 0 deactivates, a positive amount activates, a
        /// negative amount changes neither. Example: 20 on an inactive good stores 20 and activates
        /// it; 0 afterwards deactivates it. The event fires even when nothing changed.
        /// </summary>
        public void SetLimit(string goodName, int amount)
        {
            Limits[goodName] = amount;
            if (amount == 0 && IsLimitActive(goodName))
            {
                LimitsActivation.Remove(goodName);
            }

            if (amount > 0 && !IsLimitActive(goodName))
            {
                LimitsActivation.Add(goodName);
            }

            OnLimitChanged.OnNext(goodName);
        }

        public bool IsUsingGrid()
        {
            return Serviceable.MetaStateService.Gameplay.isUsingGridStorageView;
        }

        /// <summary>
        /// Only a flag in meta state; no event is raised when it changes.
        /// </summary>
        public void SetUsingGrid(bool isGrid)
        {
            Serviceable.MetaStateService.Gameplay.isUsingGridStorageView = isGrid;
        }
    }
}
