/*
 * Offers altar picks gated by reputation: whenever the whole-number reputation exceeds
 * lastPickedCharge and no pick is waiting, it draws a set of effect names. Picking one pays meta
 * currency and possibly villagers, applies the effect, records it in stats and advances the charge
 * counter. All progress lives in the shared altar state: allowed currencies and races,
 * lastPickedCharge, currentPick and the villagers flag. Loading seeds the allowed lists once, and
 * only when the altar effect is active does it subscribe to race reveals and reputation. Pick and
 * GenerateNewPick re-check ShouldGenerateNewPick, so several charges can be consumed in a row.
 */
using Cysharp.Threading.Tasks;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Effects;
using Rendania.Model.State;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class AltarService : GameService, IAltarService
    {
        /// <summary>
        /// Read through StateService on every access, so this service keeps no altar progress in
        /// its own fields.
        /// </summary>
        public AltarChargesState State => Serviceable.StateService.Altar;
        public AltarConfig Config => Serviceable.Settings.altarConfig;

        public Subject<Unit> OnAllowedResourcesChanged { get; } = new Subject<Unit>();
        public Subject<Unit> OnPickChanged { get; } = new Subject<Unit>();
        public Subject<bool> OnVillagersAllowedChanged { get; } = new Subject<bool>();

        /// <summary>
        /// EnsureState and PrepareForEvents read RacesService and EffectsService while loading.
        /// </summary>
        protected override IService[] GetDependencies() => new IService[]
        {
            Serviceable.RacesService, Serviceable.BiomeService, Serviceable.EffectsService
        };

        protected override UniTask OnLoading()
        {
            // EnsureState must run first, because OnRaceRevealed adds to allowedRaces, which has
            // to exist by then.
            EnsureState();
            PrepareForEvents();
            return base.OnLoading();
        }

        private void EnsureState()
        {
            // A null allowedCurrency marks a fresh state, and allowedRaces is only set together
            // with it. A state that already has lists keeps the player's earlier choices.
            if (State.allowedCurrency != null)
            {
                // State was already initialized
                return;
            }

            // By default every meta currency and every race revealed so far is allowed as payment.
            State.allowedCurrency = Serviceable.Settings.metaCurrencies.SelectNames().ToList();
            State.allowedRaces = Serviceable.RacesService.ReaveledRaces.SelectNames().ToList();
        }

        private void PrepareForEvents()
        {
            // Without the altar effect nothing is subscribed, so reputation changes never produce
            // picks.
            if (!Serviceable.EffectsService.IsAltarActive())
            {
                // No need for generating the state, if altar is not active
                return;
            }

            Serviceable.RacesService.OnRaceRevealed.Subscribe(OnRaceRevealed)
                .AddTo(destroyDisposables);

            Serviceable.ReputationService.Reputation.Subscribe(OnReputationChanged)
                .AddTo(destroyDisposables);
        }

        private void OnReputationChanged(float current)
        {
            if (HasActivePick())
            {
                return;
            }

            // The float is truncated, so with reputation 3.7 and lastPickedCharge 3 nothing
            // happens until reputation reaches 4.
            if (State.lastPickedCharge >= (int)current)
            {
                return;
            }

            if (ShouldGenerateNewPick())
            {
                GenerateNewPick();
            }
        }

        /// <summary>
        /// Precondition: no pick is waiting. If the draw is empty, the charge is skipped without
        /// paying and the method recurses. Example: lastPickedCharge 1, reputation 4, blueprint
        /// charges {3}. Index 2 has no charge, so the counter becomes 2 and it recurses. Index 3
        /// yields a pick, and recursion stops because currentPick is no longer null.
        /// </summary>
        private void GenerateNewPick()
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNull(State.currentPick);
            }

            State.currentPick = CreateNextPicks();
            if (State.currentPick.Count == 0)
            {
                // All effects has been picked already. Don't charge reputation though
                SetAsPicked();
            }

            // Listeners are notified even when the charge was skipped, because the counter still
            // moved.
            DispatchChangeEvent();

            if (State.currentPick == null && ShouldGenerateNewPick())
            {
                GenerateNewPick();
            }
        }

        private void DispatchChangeEvent() =>
            OnPickChanged.OnNext(Unit.Default);

        private bool ShouldGenerateNewPick() =>
            State.lastPickedCharge < GetReputationPoints();

        private System.Collections.Generic.List<string> CreateNextPicks()
        {
            // Only indices listed in the biome blueprint's altarCharges offer effects. Any other
            // index returns an empty list, which makes GenerateNewPick skip it.
            if (!HasChargeFor(State.lastPickedCharge + 1))
            {
                return new System.Collections.Generic.List<string>();
            }

            var candidates = Serviceable.Settings.altarEffects.ShuffleToNew()
                .Where(CanBeDrawn);

            // Returns at most effectsOptions names from the drawable effects in shuffled order.
            // For example, 5 drawable effects with effectsOptions 3 gives 3 names.
            return candidates.Take(Mathf.Min(candidates.Count(), Config.effectsOptions)).ToNamesList();
        }

        private bool CanBeDrawn(AltarEffectModel effect) =>
            effect.CanBeDrawn();

        private int GetReputationPoints() =>
            (int)Serviceable.ReputationService.Reputation.Value;

        public bool HasChargeFor(int index) =>
            Serviceable.BiomeService.Blueprints.altarCharges.Contains(index);

        private void OnRaceRevealed(RaceModel race)
        {
            State.allowedRaces.Add(race.Name);
        }

        /// <summary>
        /// SetAsPicked runs first, so the charge advances even for a null effect, which skips
        /// paying, applying and stats. PayFor runs before Apply, so the price is taken from the
        /// perks as they stand before this pick.
        /// </summary>
        public void Pick(AltarEffectModel effect)
        {
            SetAsPicked();
            PayFor(effect);
            Apply(effect);
            SaveToStats(effect);
            DispatchChangeEvent();
            if (ShouldGenerateNewPick())
            {
                GenerateNewPick();
            }
        }

        private void PayFor(AltarEffectModel effect)
        {
            if (effect == null)
            {
                return;
            }

            // Callers must have checked CanBuy; the payment steps below assume the resources
            // exist.
            Assert.IsTrue(CanBuy(effect));

            PayCurrency(GetFullMetaPriceFor(effect));
            PayVillagers(GetVillagersPriceFor(effect));
        }

        private void PayCurrency(int metaValue)
        {
            // Meta value is paid in two passes over the allowed currencies in list order. The
            // first pass takes whole units only, and the second rounds up.
            int toPay = metaValue;
            foreach (var m in State.allowedCurrency)
            {
                var currency = Serviceable.Settings.GetMetaCurrency(m);
                // Integer division drops any remainder, and the cap stops the amount from
                // exceeding what the player owns.
                int partToPay = Mathf.Min(toPay / currency.metaValueRate, Serviceable.MetaEconomyService.GetAmount(m));
                Serviceable.MetaEconomyService.Remove(new MetaCurrency(m, partToPay));
                toPay -= partToPay * currency.metaValueRate;
            }

            // Any rest smaller than a whole unit is covered by rounding up on a currency with units left.
            foreach (var m in State.allowedCurrency)
            {
                // toPay can go negative after rounding up, meaning a small overpayment; the pass
                // stops there.
                if (toPay <= 0)
                {
                    break;
                }

                var currency = Serviceable.Settings.GetMetaCurrency(m);
                // Example: price 25, currency A at rate 10 with 1 unit, B at rate 4 with 10 units.
                // Pass one takes 1 A (15 left) and 3 B (3 left). Pass two takes nothing from A,
                // now empty, and takes ceil(3/4)=1 B, leaving -1.
                int partToPay = Mathf.Min((toPay + currency.metaValueRate - 1) / currency.metaValueRate, Serviceable.MetaEconomyService.GetAmount(m));
                Serviceable.MetaEconomyService.Remove(new MetaCurrency(m, partToPay));
                toPay -= partToPay * currency.metaValueRate;
            }
        }

        /// <summary>
        /// Villagers are taken round-robin, one per allowed race per sweep, skipping races with
        /// none left. Example: 5 villagers, race A has 1 and B has 10, giving A 1 and B 4. The
        /// while loop ends only when toKill reaches zero, which relies on CanBuy having confirmed
        /// SumAllowedRaces covers the amount.
        /// </summary>
        private void PayVillagers(int amount)
        {
            if (!AreVillagersAllowed())
            {
                return;
            }

            // Counts are kept per race and subtracted from live amounts, because the kills only
            // happen after distribution.
            var paid = State.allowedRaces.ToDictionary(r => r, r => 0);
            int toKill = amount;

            while (toKill > 0)
            {
                foreach (var race in State.allowedRaces)
                {
                    if (toKill > 0 && Serviceable.VillagersService.GetRaceAmount(race) - paid[race] > 0)
                    {
                        paid[race]++;
                        toKill--;
                    }
                }
            }

            foreach (var kv in paid)
            {
                if (kv.Value > 0)
                {
                    // Deaths are applied once per race as a batch, with the configured death
                    // reason.
                    Serviceable.VillagersService.KillVillagers(kv.Key, kv.Value, VillagerLossType.Death, Config.villagerDeathReason.key);
                }
            }
        }

        private void Apply(AltarEffectModel effect)
        {
            if (effect == null)
            {
                return;
            }

            // An upgrade removes the regular effect already held before adding the upgraded one.
            // Otherwise upgradedEffect is applied directly.
            if (IsUpgrade(effect))
            {
                effect.regularEffect.Remove(EffectContextType.None);
            }

            effect.upgradedEffect.Apply(EffectContextType.None);
        }

        /// <summary>
        /// Advancing lastPickedCharge and clearing currentPick is what ShouldGenerateNewPick and
        /// HasActivePick read next.
        /// </summary>
        private void SetAsPicked()
        {
            State.lastPickedCharge++;
            State.currentPick = null;
        }

        private void SaveToStats(AltarEffectModel effect)
        {
            if (effect == null)
            {
                return;
            }

            Serviceable.StateService.Stats.altarCornerstonesPicked.Add(effect.upgradedEffect.Name);
        }

        /// <summary>
        /// An effect counts as an upgrade when its regular version is already among the held perks.
        /// This choice selects the upgrade prices and the removal in Apply.
        /// </summary>
        public bool IsUpgrade(AltarEffectModel model) =>
            model.regularEffect != null && Serviceable.StateService.Effects.perks.ContainsKey(model.regularEffect.Name);

        /// <summary>
        /// Compares the total value of allowed currencies, not units, against the full price
        /// including any villager surcharge.
        /// </summary>
        public bool CanBuy(AltarEffectModel model) =>
            SumAllowedMetaValue() >= GetFullMetaPriceFor(model) && EnoughVillagersToPay(model);

        private bool EnoughVillagersToPay(AltarEffectModel model)
        {
            // With villagers disallowed, no villager check is made, because their cost is moved
            // into the meta price instead.
            if (!AreVillagersAllowed())
            {
                return true;
            }

            var villagersPrice = GetVillagersPriceFor(model);
            return SumAllowedRaces() >= villagersPrice;
        }

        public int SumAllowedMetaValue() =>
            State.allowedCurrency.Sum(GetMetaValue);

        /// <summary>
        /// Example: rate 10 and 3 units owned gives a value of 30.
        /// </summary>
        private int GetMetaValue(string currency) =>
            Serviceable.Settings.GetMetaCurrency(currency).metaValueRate
                * Serviceable.MetaEconomyService.GetAmount(currency);

        public int GetFullMetaPriceFor(AltarEffectModel model) =>
             GetBasePriceFor(model) + GetPriceForSafedVillagers(model);

        /// <summary>
        /// When villagers are disallowed, each villager in the price adds priceIncreaseForVillager
        /// meta value. Example: villagersPrice 2 and an increase of 15 adds 30 to the base price.
        /// </summary>
        private int GetPriceForSafedVillagers(AltarEffectModel model)
        {
            if (AreVillagersAllowed())
            {
                return 0;
            }

            if (IsUpgrade(model))
            {
                return model.villagersPriceUpgrade * Config.priceIncreaseForVillager;
            }

            return model.villagersPrice * Config.priceIncreaseForVillager;
        }

        private int GetBasePriceFor(AltarEffectModel model)
        {
            if (!IsUpgrade(model))
            {
                return model.metaValuePrice;
            }

            return model.metaValuePriceUpgrade;
        }

        public int SumAllowedRaces() =>
            State.allowedRaces.Sum(Serviceable.VillagersService.GetRaceAmount);

        public int GetVillagersPriceFor(AltarEffectModel model) =>
            IsUpgrade(model)
            ? model.villagersPriceUpgrade
            : model.villagersPrice;

        public bool IsAllowed(RaceModel race) =>
            State.allowedRaces.Contains(race.Name);

        public bool IsAllowed(MetaCurrencyModel currency) =>
            State.allowedCurrency.Contains(currency.Name);

        /// <summary>
        /// Toggles a race in or out of the payment pool. The waiting pick is not changed; only
        /// prices and CanBuy results are affected.
        /// </summary>
        public void Switch(RaceModel race)
        {
            if (IsAllowed(race))
            {
                State.allowedRaces.Remove(race.Name);
            }
            else
            {
                State.allowedRaces.Add(race.Name);
            }

            OnAllowedResourcesChanged.OnNext();
        }

        public void Switch(MetaCurrencyModel currency)
        {
            if (IsAllowed(currency))
            {
                State.allowedCurrency.Remove(currency.Name);
            }
            else
            {
                State.allowedCurrency.Add(currency.Name);
            }

            OnAllowedResourcesChanged.OnNext();
        }

        public void SwitchVillagersAllowed()
        {
            // This flag decides both whether villagers are killed and whether their cost becomes a
            // meta surcharge.
            State.villagersAllowed = !State.villagersAllowed;
            OnVillagersAllowedChanged.OnNext(State.villagersAllowed);
        }

        public bool AreVillagersAllowed() =>
            State.villagersAllowed;

        public bool HasActivePick() =>
            State.currentPick != null;

        /// <summary>
        /// Applies the effect without paying, advancing the charge or recording stats.
        /// </summary>
        public void DebugApply(AltarEffectModel effect) =>
            Apply(effect);
    }
}
