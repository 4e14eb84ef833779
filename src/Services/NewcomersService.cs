/*
 * Drives newcomer arrivals from a per-frame update. While no offer is waiting, travel progress in
 * shared state grows toward 1. Once the remaining time reaches zero, two distinct candidate groups
 * are generated, the stored seed is rerolled and OnNewcomersArrival fires. The offer stays in
 * state until PickGroup spawns the chosen group's villagers, stores its goods, fires
 * OnNewcomersPicked and resets progress, which restarts the cycle. Goods for each group are drawn
 * from a System.Random seeded with the stored seed plus the group's index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services {
    public class NewcomersService : GameService, INewcomersService {

        public Subject<Unit> OnNewcomersArrival { get; } = new();
        public Subject<Unit> OnNewcomersPicked { get; } = new();

        private NewcomersConfig Config => Serviceable.Biome.newcomers;
        private NewcomersState State => Serviceable.StateService.Newcomers;

        protected override IService[] GetDependencies()
            => new IService[] { Serviceable.StateService };

        protected override UniTask OnLoading() {
            EnsureRandomSeed();
            SetUpUpdate();
            return base.OnLoading();
        }

        private void EnsureRandomSeed() {
            // Zero marks an unset seed, so a seed is generated only when none is stored and a
            // saved one is kept.
            if (State.currentNewcomersSeed == 0) State.currentNewcomersSeed = RNG.Int();
        }

        private void SetUpUpdate() {
            // The subscription is added to destroyDisposables, so the update stops when those are
            // disposed.
            Serviceable.RXService.EveryUpdate().Subscribe(_ => Update()).AddTo(destroyDisposables);
        }

        private void Update() {
            UpdateNextNewcomers();
            CheckForArriving();
        }

        private void UpdateNextNewcomers() {
            if (AreNewcomersWaitning()) return;
            // Progress per second is the rate divided by the configured interval. With an interval
            // of 120 and a rate of 1, it gains 1/120 each second and reaches 1 after 120 seconds;
            // a rate of 2 halves that. Clamping keeps it within 0 to 1.
            var interval = 1f / Config.newComersInterval;
            State.travelProgress += Time.deltaTime * interval * Serviceable.EffectsService.GetNewcomersIntervalRate();
            State.travelProgress = Mathf.Clamp01(State.travelProgress);
        }

        private void CheckForArriving() {
            if (ShouldGenerateNewGroup())
                GenerateNewGroup();
        }

        private bool ShouldGenerateNewGroup()
            => !AreNewcomersWaitning() && GetTimeToNextVisit() <= 0;

        public float GetTimeToNextVisit() {
            // Remaining time scales the same way: interval 120, rate 2 and progress 0.5 give 120 /
            // 2 × 0.5 = 30 seconds. The Max keeps it from going below zero.
            var timeToNextVisit = Config.newComersInterval / Serviceable.EffectsService.GetNewcomersIntervalRate() * (1 - State.travelProgress);
            return Mathf.Max(0, timeToNextVisit);
        }

        private void GenerateNewGroup() {
            // The groups are built before the seed is replaced, so their goods come from the old
            // seed.
            State.current = GenerateGroups(2);
            State.currentNewcomersSeed = RNG.Int();
            State.id = Serviceable.TwitchService.GetUniqueTwitchId();
            OnNewcomersArrival.OnNext(Unit.Default);
        }

        public bool AreNewcomersWaitning()
            => State.current != null;

        public bool AnyNewcomersPicked()
            => State.lastNewcomers > 0;

        public void PickGroup(NewcomersGroup group) {
            foreach (var race in group.races)
                Spawn(race.Key, race.Value);

            foreach (var good in group.goods)
                Serviceable.StorageService.GetStorage().Store(good);

            // OnNewcomersPicked fires before State.current is cleared and progress is reset, so
            // subscribers still see the offer.
            OnNewcomersPicked.OnNext(Unit.Default);
            // AnyNewcomersPicked treats this time as a pick only when it is above zero.
            State.lastNewcomers = Serviceable.GameTime;
            State.travelProgress = 0;
            State.current = null;
        }

        private void Spawn(string race, int amount) {
            for (int i = 0; i < amount; i++) {
                Serviceable.VillagersService.SpawnNewVillager(Serviceable.Settings.GetRace(race));
            }
        }

        public List<NewcomersGroup> GetCurrentNewcomers() {
            if (DebugModes.Assertions) Assert.IsTrue(AreNewcomersWaitning());
            return State.current;
        }

        /// <summary>
        /// Uniqueness is checked on the random composition only. Bonus villagers per race are added
        /// afterwards to every group alike, and the largest group's size is then passed to AddGoods
        /// for each group.
        /// </summary>
        private List<NewcomersGroup> GenerateGroups(int amount) {
            var newcomers = new List<NewcomersGroup>();
            for (int g = 0; g < amount; g++)
                newcomers.Add(GetUniqueGroup(newcomers));

            foreach (var group in newcomers)
                AddBonusVillagers(group);

            var index = 0;
            foreach (var group in newcomers)
                AddGoods(group, index++, CountVillagers(newcomers.MaxBy(CountVillagers)));

            return newcomers;
        }

        private int CountVillagers(NewcomersGroup group)
            => group.races.Sum(r => r.Value);

        private void AddGoods(NewcomersGroup group, int index, int maxVillagers) {
            var amount = Config.goodsAmount.Random(GetRandom(index));
            var villagers = CountVillagers(group);
            var goods = GetRandomGoodsList(amount, index);
            // Smaller groups get extra rounds, so they receive more goods. With a largest group of
            // 5, a group of 3 and two goods, loops is 5 + 2 = 7: the first good gets four
            // additions and the second three. The largest group gets three and two.
            var loops = Mathf.Max(goods.Count, maxVillagers + (maxVillagers - villagers));

            foreach (var good in goods)
                group.goods.Add(new Good(good.name, 0));

            for (int i = 0; goods.Count > 0 && i < loops; i++) {
                // Indexing uses the drawn goods count, which can be lower than amount when the
                // config offers fewer goods.
                group.goods[i % goods.Count] += goods[i % goods.Count].amount;
            }

            // The multiplier from effects is applied after all additions.
            for (int i = 0; i < group.goods.Count; i++)
                group.goods[i] *= Serviceable.EffectsService.GetNewcomersGoodsRate();
        }

        /// <summary>
        /// Each GetRandom call builds a new generator, so the amount draw in AddGoods and this
        /// shuffle both start from the same seeded sequence.
        /// </summary>
        private List<Good> GetRandomGoodsList(int amount, int index)
            => Config.goodsPerVillagers
                .ShuffleToNew(GetRandom(index))
                .Take(amount)
                .Select(g => g.ToGood())
                .ToList();

        private System.Random GetRandom(int index)
            => new System.Random(State.currentNewcomersSeed + index);

        private void AddBonusVillagers(NewcomersGroup group) {
            foreach (var race in Serviceable.RacesService.Races)
                group.Add(race, Serviceable.EffectsService.GetNewcomersRaceBonus(race.Name));
        }

        /// <summary>
        /// It throws after 100 candidates that each duplicate an existing group. That happens when
        /// the config allows too few distinct compositions, for example one available race and one
        /// possible group size.
        /// </summary>
        private NewcomersGroup GetUniqueGroup(List<NewcomersGroup> list) {
            for (int i = 0; i < 100; i++) {
                var newGroup = CreateNewGrup();
                if (IsUniqueGroup(list, newGroup))
                    return newGroup;
            }

            throw new Exception("Can't generate unique group of newcomers, settings does not look right!");
        }

        private bool IsUniqueGroup(List<NewcomersGroup> list, NewcomersGroup candidate) {
            foreach (var group in list) {
                if (AreSame(group, candidate))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Groups match when they hold the same races with the same counts; order doesn't matter.
        /// </summary>
        private bool AreSame(NewcomersGroup toCheckAgainst, NewcomersGroup toCheck) {
            if (toCheckAgainst.races.Count != toCheck.races.Count) return false;

            foreach (var race in toCheck.races) {
                if (!toCheckAgainst.races.ContainsKey(race.Key) || toCheckAgainst.races[race.Key] != race.Value)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Only races that RacesService currently has can be drawn. Each newcomer adds one villager
        /// of a weighted random race, and that pick doesn't use the stored seed.
        /// </summary>
        private NewcomersGroup CreateNewGrup() {
            var races = Config.races.Where(HasRace).ToArray();
            var group = new NewcomersGroup();
            var amountOfNewcomers = CalculateAmountOfNewcomers();

            for (var i = 0; i < amountOfNewcomers; i++)
                group.Add(WeightableContainersExtension.GetWeightedRandom(races), 1);

            return group;
        }

        private bool HasRace(RaceChance chance)
            => Serviceable.RacesService.HasRace(chance.race);

        /// <summary>
        /// The result is a base amount, plus a per-year amount multiplied by the current year and
        /// rounded, plus an effect bonus, floored at 1. Base 2, with 0.4 per year in year 3 (1.2
        /// rounds to 1) and bonus 0, gives 3.
        /// </summary>
        private int CalculateAmountOfNewcomers() {
            var fromBiome = Config.baseAmount.Random();
            var fromYears = Mathf.RoundToInt(Config.amountPerYear.Random() * Serviceable.CalendarService.Year);
            var bonus = Serviceable.EffectsService.GetNewcomersBonus();
            var res = fromBiome + fromYears + bonus;
            return Mathf.Max(1, res);
        }

        public void DebugNewcomersArrival() {
            // Progress of 1 leaves zero remaining time, so the next update generates a group
            // unless one is already waiting.
            State.travelProgress = 1;
        }

        public bool CanPickOption(int index) {
            // Without an active poll system, every option can be picked.
            if (!Serviceable.TwitchPollService.IsPollSystemActive()) return true;
            return Serviceable.TwitchPollService.CanPick(State, index);
        }

    }
}
