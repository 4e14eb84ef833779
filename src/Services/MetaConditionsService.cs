/*
 * Decides which content meta progression unlocks and at which personal growth level. On load it
 * collects every effect granted by any capital upgrade, level or long-term goal, and maps each
 * building, effect, trader and race granted by a level to that level's index in the meta config
 * chosen then. Effects outside the collected set count as unlocked from the start; buildings,
 * races and traders are unlocked when essential or listed in saved content. Difficulty access
 * comes from the highest won difficulty, or from a fixed cap in demo builds.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Meta;
using Rendania.Model.Goals;
using Rendania.Model.Trade;
using Rendania.Tutorial;
using Rendania.WorldMap;

namespace Rendania.Services
{
    public class MetaConditionsService : MetaService, IMetaConditionsService
    {
        // Effects, which unlock criteria are any meta rewards
        HashSet<EffectModel> allEffectsToUnlock = new();

        // What level of player personal growth, does player need to reach to get a game content
        Dictionary<SO, int> rewardsMap = new();

        protected override IService[] GetDependencies() => new IService[] { Serviceable.MetaStateService };

        protected override UniTask OnLoading()
        {
            // Both maps are built once, from the meta config the ironman service returns at this
            // point.
            MapEffectsToUnlock();
            MapLevelsRewards();
            return base.OnLoading();
        }

        void MapEffectsToUnlock()
        {
            // CAPITAL UPGRADE UNLOCKS
            foreach (CapitalUpgradeModel upgrade in Serviceable.Settings.capitalUpgrades)
                foreach (MetaRewardModel reward in upgrade.rewards)
                    if (reward is EffectMetaRewardModel effectReward && !allEffectsToUnlock.Contains(effectReward.effect))
                        allEffectsToUnlock.Add(effectReward.effect);

            // PERSONAL GROWTH UNLOCKS
            foreach (LevelModel level in Serviceable.IronmanService.MetaConfig.levels)
                foreach (MetaRewardModel reward in level.rewards)
                    if (reward is EffectMetaRewardModel effectReward && !allEffectsToUnlock.Contains(effectReward.effect))
                        allEffectsToUnlock.Add(effectReward.effect);

            // GOAL UNLOCKS
            foreach (GoalModel goal in Serviceable.Settings.goals)
                if (!goal.isCycleGoal)  // Only long-term unlocks via meta progression
                    foreach (MetaRewardModel reward in goal.rewards)
                        if (reward is EffectMetaRewardModel effectReward && !allEffectsToUnlock.Contains(effectReward.effect))
                            allEffectsToUnlock.Add(effectReward.effect);
        }

        void MapLevelsRewards()
        {
            // All four maps write into the one rewardsMap keyed by the granted model; levels run
            // in order, so when several levels grant the same model the highest index is kept.
            MapBuildingsUnlockLevel();
            MapEffectsUnlockLevel();
            MapTradersUnlockLevel();
            MapRacesUnlockLevel();
        }

        public bool IsEssential(BuildingModel building) => IsEssential(building.Name);
        /// <summary>
        /// Essential buildings come from saved content, while essential races come from the model's
        /// own flag.
        /// </summary>
        public bool IsEssential(string building) => Serviceable.MetaStateService.Content.essentialBuildings.Contains(building);
        public bool IsEssential(RaceModel race) => race.isEssential;
        public bool IsEssential(TraderModel trader) => Serviceable.IronmanService.MetaConfig.initialTraders.Contains(trader);
        /// <summary>
        /// An effect no meta reward grants is always available; one that a reward grants needs its
        /// name in saved content.
        /// </summary>
        public bool IsUnlocked(EffectModel effect) => !allEffectsToUnlock.Contains(effect) || Serviceable.MetaStateService.Content.effects.Contains(effect.Name);
        public bool IsUnlocked(BuildingModel building) => IsEssential(building) || Serviceable.MetaStateService.Content.buildings.Contains(building.Name);
        public bool IsUnlocked(RaceModel race) => IsEssential(race) || Serviceable.MetaStateService.Content.races.Contains(race.Name);
        public bool IsUnlocked(TraderModel trader) => IsEssential(trader) || Serviceable.MetaStateService.Content.traders.Contains(trader.Name);
        /// <summary>
        /// Unmapped models report 0, the same as content granted by the first level.
        /// </summary>
        public int GetUnlockLevel(EffectModel model) => rewardsMap.ContainsKey(model) ? rewardsMap[model] : 0;
        public int GetUnlockLevel(BuildingModel model) => rewardsMap.ContainsKey(model) ? rewardsMap[model] : 0;
        public int GetUnlockLevel(RaceModel model) => rewardsMap.ContainsKey(model) ? rewardsMap[model] : 0;
        public int GetUnlockLevel(TraderModel model) => rewardsMap.ContainsKey(model) ? rewardsMap[model] : 0;

        void MapEffectsUnlockLevel()
        {
            foreach (LevelModel level in Serviceable.IronmanService.MetaConfig.levels)
                foreach (MetaRewardModel reward in level.rewards)
                    if (reward is EffectMetaRewardModel effectReward)
                        rewardsMap[effectReward.effect] = Array.IndexOf(Serviceable.IronmanService.MetaConfig.levels, level);
        }

        void MapBuildingsUnlockLevel()
        {
            foreach (LevelModel level in Serviceable.IronmanService.MetaConfig.levels)
                foreach (MetaRewardModel reward in level.rewards)
                    if (reward is BuildingMetaRewardModel buildingReward)
                        rewardsMap[buildingReward.building] = Array.IndexOf(Serviceable.IronmanService.MetaConfig.levels, level);
        }

        void MapRacesUnlockLevel()
        {
            foreach (LevelModel level in Serviceable.IronmanService.MetaConfig.levels)
                foreach (MetaRewardModel reward in level.rewards)
                    if (reward is RaceMetaRewardModel raceReward)
                        rewardsMap[raceReward.race] = Array.IndexOf(Serviceable.IronmanService.MetaConfig.levels, level);
        }

        void MapTradersUnlockLevel()
        {
            foreach (LevelModel level in Serviceable.IronmanService.MetaConfig.levels)
                foreach (MetaRewardModel reward in level.rewards)
                    if (reward is TraderMetaRewardModel traderReward)
                        rewardsMap[traderReward.trader] = Array.IndexOf(Serviceable.IronmanService.MetaConfig.levels, level);
        }

        public bool IsUnlocked(DifficultyModel difficulty) => IsDifficultyUnlocked(difficulty.index);

        /// <summary>
        /// Outside demo builds a difficulty opens one step above the highest won: with
        /// highestWonDifficulty 2, indices up to 3 are unlocked. Demo builds ignore wins and cap at
        /// maxDemoDifficulty.
        /// </summary>
        public bool IsDifficultyUnlocked(int index) =>
        Serviceable.Build.isDemo ? index <= Serviceable.IronmanService.MetaConfig.maxDemoDifficulty : Serviceable.MetaStateService.Stats.highestWonDifficulty >= index - 1;

        public DifficultyModel GetMaxUnlockedDifficulty()
        {
            DifficultyModel[] difficulties = Serviceable.Settings.difficulties;
            // Returns the first pickable difficulty above the highest won, relying on array order
            // and ignoring the demo cap; if none qualifies the last one is returned, and an empty
            // array makes Last throw.
            for (int i = 0; i < difficulties.Length; i++)
            {
                if (difficulties[i].canBePicked && difficulties[i].index > Serviceable.MetaStateService.Stats.highestWonDifficulty)
                    return difficulties[i];
            }

            return difficulties.Last();
        }

        /// <summary>
        /// Matches by reward name against the saved active rewards.
        /// </summary>
        public bool IsUnlocked(MetaRewardModel reward) =>
            Serviceable.MetaStateService.Rewards.activeRewards.Contains(reward.Name);
    }
}
