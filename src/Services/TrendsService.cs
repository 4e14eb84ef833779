/*
 * Records a rolling history of how much of each stored good, each goods category and the player's
 * tracked goods is held. It samples every 10 seconds of game time into 100-slot ring buffers that
 * live in the shared trends state. OnLoading first adds buffers for goods already in storage and
 * for every configured category, then builds the in-memory category-to-goods map, then subscribes
 * to good discovery, tracking changes and per-frame updates. UpdateTrends writes every buffer at
 * the shared indexPointer and then advances it, so the same slot means the same moment in all
 * arrays. Averages read backwards from that pointer.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.State;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class TrendsService : GameService, ITrendsService, IService
    {
        /// <summary>
        /// Read through StateService on every access, so the trend arrays, indexPointer, totalTicks
        /// and lastUpdate belong to that state object and not to this instance.
        /// </summary>
        private TrendsState State => Serviceable.StateService.Trends;
        /// <summary>
        /// Seconds of game time between samples; with 100 slots the buffers cover 1000 seconds, the
        /// limit asserted in GetAverageFor.
        /// </summary>
        private const float updateInterval = 10f;
        /// <summary>
        /// Length of every ring buffer; the wrap in UpdateTrends and the loops in the tracking
        /// handlers assume all arrays have exactly this many slots.
        /// </summary>
        private const int history = 100;
        /// <summary>
        /// Kept only in memory: rebuilt on load from the goodsTrends keys and extended by
        /// TrackGood, and summed by GetCategoryAmount.
        /// </summary>
        private Dictionary<string, List<string>> goodsByCategory = new Dictionary<string, List<string>>();

        /// <summary>
        /// Storage is a dependency because PrepareInitialTrends reads the stored goods during
        /// loading.
        /// </summary>
        protected override IService[] GetDependencies()
        {
            return new IService[1] {
                Serviceable.StorageService
            };
        }

        protected override UniTask OnLoading()
        {
            // Order matters: MapGoodsOnCategories walks goodsTrends keys, so the initial trends
            // must be added first.
            PrepareInitialTrends();
            MapGoodsOnCategories();
            PrepareForGoods();
            PrepareForTrackingChanges();
            PrepareForUpdates();
            return base.OnLoading();
        }

        /// <summary>
        /// Adds only entries that are missing, so goods and categories already present in loaded
        /// state keep their recorded history.
        /// </summary>
        private void PrepareInitialTrends()
        {
            foreach (KeyValuePair<string, int> goodState in Serviceable.StorageService.GetStorage().Goods.goods)
            {
                if (IsGoodNotTracked(goodState.Key))
                {
                    TrackGood(goodState.Key);
                }
            }

            foreach (GoodCategoryModel goodCategory in Serviceable.Settings.GoodsCategories)
            {
                if (IsGoodsCategoryNotTracked(goodCategory.Name))
                {
                    TrackGoodsCategory(goodCategory.Name);
                }
            }

            // A fresh state has no tracked-goods buffer yet; a loaded one keeps its values.
            if (State.trackedGoodsTrend == null)
            {
                State.trackedGoodsTrend = new int[history];
            }
        }

        private void MapGoodsOnCategories()
        {
            foreach (string good in State.goodsTrends.Keys)
            {
                MapGoodByCategory(good);
            }
        }

        private void MapGoodByCategory(string good)
        {
            GoodCategoryModel category = Serviceable.Settings.GetGood(good).category;
            if (!goodsByCategory.ContainsKey(category.Name))
            {
                goodsByCategory[category.Name] = new List<string>();
            }

            if (!goodsByCategory[category.Name].Contains(good))
            {
                goodsByCategory[category.Name].Add(good);
            }
        }

        private void PrepareForGoods()
        {
            // The filter skips goods that already have a trend, since Dictionary.Add in TrackGood
            // would throw on a duplicate key.
            Serviceable.GameBlackboardService.OnGoodDiscovered.Where(IsGoodNotTracked).Subscribe(TrackGood).AddTo(destroyDisposables);
        }

        private void PrepareForTrackingChanges()
        {
            // Each tracking change reaches exactly one of the two handlers, chosen by IsTracked at
            // the moment the event arrives.
            Serviceable.StoragePrefsService.OnTrackingChanged.Where(Serviceable.StoragePrefsService.IsTracked).Subscribe(OnTrackingTrackingStarted).AddTo(destroyDisposables);
            Serviceable.StoragePrefsService.OnTrackingChanged.WhereNot(Serviceable.StoragePrefsService.IsTracked).Subscribe(OnTrackingTrackingStopped).AddTo(destroyDisposables);
        }

        private void PrepareForUpdates()
        {
            // Fires every frame; CheckForUpdate throttles this down to one sample per interval.
            Serviceable.RXService.EveryUpdate().Subscribe(CheckForUpdate).AddTo(destroyDisposables);
        }

        private void CheckForUpdate()
        {
            // Strictly greater: with lastUpdate at 40 the next sample is taken on the first frame
            // after GameTime passes 50.
            if (Serviceable.GameTime > State.lastUpdate + updateInterval)
            {
                UpdateTrends();
            }
        }

        /// <summary>
        /// Example: with indexPointer at 99, every array gets slot 99 and the pointer wraps to 0,
        /// where the oldest sample is overwritten next time. totalTicks keeps growing past 100 and
        /// is only used as a cap on sample count.
        /// </summary>
        private void UpdateTrends()
        {
            foreach (KeyValuePair<string, int[]> item in State.goodsTrends)
            {
                item.Value[State.indexPointer] = GetGoodAmount(item.Key);
            }

            foreach (KeyValuePair<string, int[]> categoryTrend in State.goodsCategoriesTrends)
            {
                categoryTrend.Value[State.indexPointer] = GetCategoryAmount(categoryTrend.Key);
            }

            State.trackedGoodsTrend[State.indexPointer] = GetTrackedAmount();
            State.totalTicks++;
            State.indexPointer++;
            State.indexPointer %= history;
            State.lastUpdate = Serviceable.GameTime;
        }

        private bool IsGoodNotTracked(string goodName)
        {
            return !State.goodsTrends.ContainsKey(goodName);
        }

        private void TrackGood(string goodName)
        {
            // A new good starts with 100 zero samples, and those zeros count in its averages until
            // real samples replace them.
            State.goodsTrends.Add(goodName, new int[history]);
            MapGoodByCategory(goodName);
        }

        /// <summary>
        /// Returns the live buffer in ring order, not oldest-to-newest; an unknown name throws
        /// KeyNotFoundException.
        /// </summary>
        public int[] GetGoodTrend(string goodName)
        {
            return State.goodsTrends[goodName];
        }

        public int GetGoodAmount(string goodName)
        {
            return Serviceable.StorageService.GetStorage().GetAmount(goodName);
        }

        /// <summary>
        /// Goods with no trend report 0 instead of throwing.
        /// </summary>
        public int GetGoodAverageAmount(string name, float secPeriod)
        {
            if (IsGoodNotTracked(name))
            {
                return 0;
            }

            return GetAverageFor(State.goodsTrends[name], secPeriod);
        }

        private bool IsGoodsCategoryNotTracked(string categoryName)
        {
            return !State.goodsCategoriesTrends.ContainsKey(categoryName);
        }

        private void TrackGoodsCategory(string categoryName)
        {
            State.goodsCategoriesTrends.Add(categoryName, new int[history]);
        }

        public int[] GetGoodsCategoryTrend(string categoryName)
        {
            return State.goodsCategoriesTrends[categoryName];
        }

        /// <summary>
        /// Sums the current stored amount of every good mapped to the category; a category with no
        /// mapped goods gives 0.
        /// </summary>
        public int GetCategoryAmount(string categoryName)
        {
            if (!goodsByCategory.ContainsKey(categoryName))
            {
                return 0;
            }

            return goodsByCategory[categoryName].Sum(Serviceable.StorageService.Main.GetAmount);
        }

        /// <summary>
        /// Sums current amounts over the trackedGoods list in the gameplay meta state.
        /// </summary>
        public int GetTrackedAmount()
        {
            return Serviceable.MetaStateService.Gameplay.trackedGoods.Sum(Serviceable.StorageService.Main.GetAmount);
        }

        public int GetCategoryAverageAmount(string categoryName, float secPeriod)
        {
            if (IsGoodsCategoryNotTracked(categoryName))
            {
                return 0;
            }

            return GetAverageFor(State.goodsCategoriesTrends[categoryName], secPeriod);
        }

        public int GetTrackedAverageAmount(float periodAverageTime)
        {
            return GetAverageFor(State.trackedGoodsTrend, periodAverageTime);
        }

        /// <summary>
        /// Sample count is secPeriod divided by the interval, rounded, then capped by totalTicks.
        /// Example: 60 seconds gives 6 samples, or 3 if only 3 ticks have happened. Periods that
        /// round to 0 samples return 0. With indexPointer at 2, six samples read slots 1, 0, 99,
        /// 98, 97 and 96.
        /// </summary>
        private int GetAverageFor(int[] sample, float secPeriod)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(secPeriod < 1000f, $"Can't get trends for {secPeriod} seconds, only {1000f} seconds are stored!");
            }

            int num = Mathf.Min(State.totalTicks, Mathf.RoundToInt(secPeriod / updateInterval));
            if (num <= 0)
            {
                return 0;
            }

            float num2 = 0f;
            for (int i = 0; i < num; i++)
            {
                // Reads backwards from the slot before indexPointer. Note that indexPointer is the
                // slot that will be written next, not the last one written.
                num2 += (float)sample[Mod(State.indexPointer - 1 - i, sample.Length)];
            }

            return Mathf.RoundToInt(num2 / (float)num);
        }

        /// <summary>
        /// The C# % operator keeps the sign of x, so adding m and taking the remainder again maps
        /// negatives into range: Mod(-1, 100) is 99.
        /// </summary>
        private int Mod(int x, int m)
        {
            return (x % m + m) % m;
        }

        /// <summary>
        /// Adds the good's whole history into the tracked buffer slot by slot, so tracked averages
        /// at once include its past as if it had always been tracked. A good with no trend changes
        /// nothing.
        /// </summary>
        private void OnTrackingTrackingStarted(string goodName)
        {
            if (!IsGoodNotTracked(goodName))
            {
                int[] goodTrend = State.goodsTrends[goodName];
                // Runs to history, so this relies on every trend array having exactly history slots.
                for (int i = 0; i < history; i++)
                {
                    State.trackedGoodsTrend[i] += goodTrend[i];
                }
            }
        }

        /// <summary>
        /// Undoes the addition made when tracking started. This relies on the good's history having
        /// been added once before.
        /// </summary>
        private void OnTrackingTrackingStopped(string goodName)
        {
            if (!IsGoodNotTracked(goodName))
            {
                int[] goodTrend = State.goodsTrends[goodName];
                for (int i = 0; i < history; i++)
                {
                    State.trackedGoodsTrend[i] -= goodTrend[i];
                }
            }
        }
    }
}
