/*
 * Runs ironman meta mode. On load it grants the configured starting and hidden unlocks, plus
 * rewards for the profile's counted losses once per meta state. It then offers a sequence of
 * picks, one per configured tier, each drawing options from the tier at the completed-pick count,
 * unseen upgrades first, shuffled from the world seed. Picking a tier option pays, unlocks, marks
 * the options seen and advances; core upgrades are bought outside that sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.WorldMap;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class IronmanService : MetaService, IIronmanService
    {
        public bool IsIronmanMode => GetIsIronman();
        /// <summary>
        /// Until the meta state has loaded the regular meta config is returned, even when debug
        /// forces ironman mode.
        /// </summary>
        public MetaConfig MetaConfig => Serviceable.MetaStateService.Loaded && IsIronmanMode ? Serviceable.Settings.ironmanMetaConfig : Serviceable.Settings.metaConfig;

        private IronmanConfig Config => Serviceable.Settings.ironmanConfig;
        private IronmanState State => Serviceable.MetaStateService.Ironman;


        protected override IService[] GetDependencies() => new IService[] { Serviceable.MetaStateService };


        protected override UniTask OnLoading()
        {
            if (!IsIronmanMode)
                return base.OnLoading();

            EnsureBasicRewards();
            EnsureFailuresRewards();

            return base.OnLoading();
        }

        void EnsureFailuresRewards()
        {
            // The flag is set before granting and never cleared here, so loss rewards are added at
            // most once per meta state, even across reloads.
            if (State.failuresRewardsGranted)
                return;

            State.failuresRewardsGranted = true;

            // Add potential godlies
            foreach (var reward in GetFailuresRewards(Serviceable.ProfilesService.GetIronmanValidLosses(Serviceable.ProfilesService.Current)))
                Serviceable.MetaEconomyService.Add(reward);
        }

        void EnsureBasicRewards()
        {
            // These run on every ironman load, with no flag guarding them.
            foreach (var reward in Config.startingUnlocks)
                reward.Consume();

            foreach (var reward in Config.hiddenUnlocks)
                reward.Consume();
        }

        bool GetIsIronman()
        {
            if (Serviceable.IsDebugMode && Serviceable.Build.forceIronman)
                return true;

            return Serviceable.MetaStateService.State.isIronman;
        }

        public int GetCompletedPicks() => State.completedPicks;
        /// <summary>
        /// Once every tier in the picks array has been used, no pick is offered and GetCurrentPick
        /// returns null.
        /// </summary>
        public bool HasReachedMaxPicks() => GetCompletedPicks() >= Config.picks.Length;
        public IronmanPickState GetCurrentPick()
        {
            if (HasReachedMaxPicks())
                return null;

            // The pick is built lazily and kept in state, so repeated calls return the same
            // options until Pick replaces them.
            if (State.currentPick == null)
                SetNewPick();

            return State.currentPick;
        }

        void SetNewPick() => State.currentPick = new IronmanPickState()
        {
            options = CreateOptions()
        };

        List<IronmanPickOption> CreateOptions()
        {
            // With more unseen upgrades than optionsAmount, the first optionsAmount are taken.
            // Example: 2 unseen with 3 options gives those 2 plus up to 1 seen-once upgrade.
            // Upgrades seen twice are never offered, so a pick can have fewer options.
            var upgrades = GetUpgradesToDraw(0);

            if (upgrades.Count > Config.optionsAmount)
                return upgrades.Take(Config.optionsAmount).Select(ToOption).ToList();

            // If there aren't enough upgrades that has never been seen draw others
            var upgradesSeenOnce = GetUpgradesToDraw(1);

            int i = 0;
            while (upgrades.Count < Config.optionsAmount && i < upgradesSeenOnce.Count)
            {
                upgrades.Add(upgradesSeenOnce[i]);
                i++;
            }

            return upgrades.Select(ToOption).ToList();
        }

        IronmanPickOption ToOption(CapitalUpgradeModel upgrade) => new IronmanPickOption()
        {
            model = upgrade.Name
        };

        List<CapitalUpgradeModel> GetUpgradesToDraw(int seenAmount)
        {
            // Candidates are current-tier upgrades seen exactly seenAmount times, drawable and not
            // yet unlocked; each call seeds a fresh generator from the world seed, so both draws
            // start from the same random sequence.
            var upgrades = GetCurrentTier().upgrades
                .Where(u => GetAmountSeen(u) == seenAmount && CanBeDrawn(u)).ToList()
                .Shuffle(GetRNG());
            var dict = new HashSet<LabelModel>();

            // Make sure there won't be upgrades with the same draw tag
            for (int i = upgrades.Count - 1; i >= 0; i--)
            {
                if (upgrades[i].drawTag == null)
                    continue;

                if (dict.Contains(upgrades[i].drawTag))
                    upgrades.RemoveAt(i);
                else
                    dict.Add(upgrades[i].drawTag);
            }

            return upgrades;
        }

        bool CanBeDrawn(CapitalUpgradeModel model) =>
            model.CanBeDrawn() && !Serviceable.MetaStateService.Capital.unlockedUpgrades.Contains(model.Name);

        System.Random GetRNG() => new System.Random(Serviceable.ProfilesService.Current.ironmanWorldSeed);
        int GetAmountSeen(CapitalUpgradeModel model) => State.seenUpgrades.GetSafe(model.Name);
        /// <summary>
        /// Precondition: completedPicks is below picks.Length, which is checked through
        /// HasReachedMaxPicks before a pick is built.
        /// </summary>
        IronmanUpgradesTier GetCurrentTier() => Config.picks[State.completedPicks];

        public void Pick(CapitalUpgradeModel model)
        {
            // Core upgrades leave the current pick, the seen counts and completedPicks untouched.
            Assert.IsTrue(CanAfford(model));

            if (IsCore(model))
            {
                BuyCore(model);
                return;
            }

            // Order matters: Unlock runs first so CanBeDrawn excludes the chosen upgrade,
            // SetAsSeen reads the pick before SetNewPick replaces it, and MarkAsPicked moves
            // GetCurrentTier to the next tier.
            PayForUpgrade(model);
            Unlock(model);
            SetAsSeen();
            MarkAsPicked();

            if (!HasReachedMaxPicks())
                SetNewPick();

            CallEvents(model);
        }

        void BuyCore(CapitalUpgradeModel model)
        {
            PayForUpgrade(model);
            Unlock(model);
            CallEvents(model);
        }

        public bool IsCore(CapitalUpgradeModel model) => Config.coreUpgrades.Contains(model);

        void PayForUpgrade(CapitalUpgradeModel model)
        {
            // The ironman price is deducted, but the recorded price is the model's regular price
            // converted to currencies.
            Serviceable.MetaEconomyService.Remove(model.ironmanPrice);
            Serviceable.MetaStateService.Capital.unlockedUpgradesPrices[model.Name] = model.price.Select(c => c.ToCurrency()).ToArray();
        }

        void Unlock(CapitalUpgradeModel model)
        {
            Serviceable.MetaStateService.Capital.unlockedUpgrades.Add(model.Name);
            Serviceable.MetaStateService.Capital.currentCycleUnlockedUpgrades.Add(model.Name);

            foreach (var reward in model.rewards)
                reward.Consume();
        }

        void CallEvents(CapitalUpgradeModel model) => Serviceable.WorldBlackboardService.CapitalUpgradeUnlocked.OnNext(model);

        void SetAsSeen()
        {
            // Every offered option counts as seen, not only the chosen one.
            foreach (var option in State.currentPick.options)
                State.seenUpgrades.Change(option.model, 1);
        }

        void MarkAsPicked() => State.completedPicks++;

        public bool CanAfford(CapitalUpgradeModel model) => Serviceable.MetaEconomyService.Have(model.ironmanPrice);

        public List<MetaCurrency> GetFailuresRewards(int losses)
        {
            var dict = new Dictionary<string, int>();
            // Hands out one unit per reward name per pass, skipping names at their cap, until the
            // count is spent. Example: caps A=2, B=1 and 5 losses give 3: pass one adds A and B,
            // pass two adds A.
            int failureRewardsAmount = Mathf.Min(GetMaxFailureRewards(), losses);
            while (failureRewardsAmount > 0)
            {
                for (int i = 0; i < Config.failureRewards.Length && failureRewardsAmount > 0; i++)
                {
                    if (dict.GetSafe(Config.failureRewards[i].Name) >= Config.failureRewards[i].amount)
                        continue;

                    dict.Change(Config.failureRewards[i].Name, 1);
                    failureRewardsAmount--;
                }
            }

            return dict.Select(pair => new MetaCurrency(pair)).ToList();
        }

        public int GetMaxFailureRewards()
            => Config.failureRewards.Sum(mc => mc.amount);

        public bool IsIronmanWon() => Serviceable.WorldStateService.Cycle.sealWon;
        public bool IsIronmanLost() => !IsIronmanWon() && (Serviceable.MetaStateService.Stats.gamesLost > 0 || Serviceable.MetaStateService.Ironman.forfeited);
        public bool HasSeenCutscene() => Serviceable.MetaStateService.Ironman.cutscenePlayed;

        public IronmanUpgradesTier FindTierFor(CapitalUpgradeModel model)
        {
            foreach (var tier in Config.picks)
                foreach (var upgrade in tier.upgrades)
                    if (model == upgrade)
                        return tier;

            return null;
        }

        public bool CanAffordAnyUpgrade()
        {
            // Reading the current pick may build and store one. Options skip the unlocked check
            // because drawing already excluded unlocked upgrades.
            if (!HasReachedMaxPicks())
                foreach (var option in GetCurrentPick().options)
                {
                    if (CanAfford(Serviceable.Settings.GetCapitalUpgrade(option.model)))
                        return true;
                }

            foreach (var upgrade in Config.coreUpgrades)
                if (!IsUnlocked(upgrade) && CanAfford(upgrade))
                    return true;

            return false;
        }

        public bool IsUnlocked(CapitalUpgradeModel upgrade) => Serviceable.MetaStateService.Capital.unlockedUpgrades.Contains(upgrade.Name);
    }
}
