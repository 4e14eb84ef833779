/*
 * Sorts the goods from the settings into groups once, at load, and answers stock questions against
 * the main storage. Eatable goods are split into complex food, which is any good named as some
 * need's reference good, and simple food, which is every other eatable good. Burnable goods are
 * ordered with the longest burning time first. A map from each tag to the goods that carry it is
 * also built. The stock queries read these cached arrays, so they depend on OnLoading having run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Sirenix.Serialization;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;

namespace Rendania.Services {
    public class GoodsService : GameService, IGoodsService {

        public GoodModel[] Fuels { get; private set; }
        public GoodModel[] AllFood { get; private set; }
        public GoodModel[] SimpleFood { get; private set; }
        public GoodModel[] ComplexFood { get; private set; }

        Dictionary<ModelTag, List<GoodModel>> goodsCategoryMap;

        protected override UniTask OnLoading() {
            Cache();
            return UniTask.CompletedTask;
        }

        void Cache() {
            AllFood = Array.FindAll(Serviceable.Settings.Goods, g => g.eatable);
            // IsSimpleFood is the negation of IsComplexFood, and every good in AllFood is eatable,
            // so each food lands in exactly one of the two arrays.
            SimpleFood = AllFood.Where(IsSimpleFood).ToArray();
            ComplexFood = AllFood.Where(IsComplexFood).ToArray();
            // The order is by burning time, longest first.
            Fuels = Array.FindAll(Serviceable.Settings.Goods, g => g.canBeBurned).OrderByDescending(g => g.burningTime).ToArray();
            goodsCategoryMap = MapGoodsCategories();
        }

        bool IsSimpleFood(GoodModel good) => !IsComplexFood(good);
        
        bool IsComplexFood(GoodModel good) {
            if (!good.eatable) {
                return false;
            }
            return Serviceable.Settings.Needs.Any(n => n.referenceGood == good);
        }

        Dictionary<ModelTag, List<GoodModel>> MapGoodsCategories() {
            var map = new Dictionary<ModelTag, List<GoodModel>>();
            foreach (var g in Serviceable.Settings.Goods) {
                foreach (var tag in g.tags) {
                    // A good with several tags is listed under each of its tags.
                    if (!map.ContainsKey(tag)) {
                        map[tag] = new List<GoodModel>();
                    }
                    map[tag].Add(g);
                }
            }
            return map;
        }

        public bool IsAnyFuelStored() {
            foreach (var fuel in Fuels) {
                // A fuel counts only if the hearth prefs allow burning it and at least one unit is
                // in storage.
                if (Serviceable.HearthService.CanBeBurned(fuel.Name) && Serviceable.StorageService.GetStorage().IsAvailable(fuel.Name, amount: 1)) {
                    return true;
                }
            }
            return false;
        }

        public bool IsAnyFoodStored() {
            foreach (var food in AllFood) {
                if (Serviceable.StorageService.GetStorage().IsAvailable(food.Name, amount: 1)) {
                    return true;
                }
            }
            return false;
        }

        public Good GetAnyPermitedFood(RaceModel race, int amount) {
            // The search starts at a random index and wraps around with the modulo, so stock is
            // spread across foods; with 4 foods and a start of 2, the indices tried are 2, 3, 0
            // and 1.
            var startIdx = RNG.Int(0, SimpleFood.Length);
            for (int i = 0; i < SimpleFood.Length; i++) {
                var food = SimpleFood[(i + startIdx) % SimpleFood.Length];
                if (CanEat(race, food) && Serviceable.StorageService.GetStorage().IsAvailable(food.Name, amount)) {
                    return new Good(food.Name, amount);
                }
            }

            // Complex food is tried only when no simple food passes both the permission and the
            // stock check.
            startIdx = RNG.Int(0, ComplexFood.Length);
            for (int i = 0; i < ComplexFood.Length; i++) {
                var food = ComplexFood[(i + startIdx) % ComplexFood.Length];
                if (CanEat(race, food) && Serviceable.StorageService.GetStorage().IsAvailable(food.Name, amount)) {
                    return new Good(food.Name, amount);
                }
            }

            // Good.None is returned when neither group has a permitted food with the full amount
            // in stock.
            return Good.None;
        }

        /// <summary>
        /// A food must be allowed both in general and for this race.
        /// </summary>
        bool CanEat(RaceModel race, GoodModel food) => Serviceable.NeedsService.IsPermited(food.Name) && Serviceable.NeedsService.IsPermited(race.Name, food.Name);

        public int CountStoredFood() => AllFood.Sum(f => Serviceable.StorageService.GetStorage().GetAmount(f.Name));

        /// <summary>
        /// A tag that no good carries is not a key in the map, so the dictionary indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public int CountGoodsFrom(ModelTag tag) => goodsCategoryMap[tag].Sum(g => Serviceable.StorageService.GetStorage().GetAmount(g.Name));

    }
}
