/*
 * Turns the stored meta perk values into gameplay numbers and feature switches, and updates some
 * of those values when perks are granted. Getters combine a base from settings or the ironman
 * config with a bonus from the perk state, then clamp or scale the sum. Grant methods add to the
 * perk state and, for most grants, announce the change through a subject so listeners can refresh.
 * All reads and writes go through the perk state held by the meta state service.
 */
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Entities;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.View;
using Rendania.WorldMap;
using Rendania.WorldMap.Events;
using Rendania.WorldMap.Model;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
    public class MetaPerksService : MetaService, IMetaPerksService
    {
        private MetaPerksState Perks => MetaStateService.Perks;

        public Subject<int> OnBonusVisionChanged { get; } = new Subject<int>();
        public Subject<int> OnBonusPreparationPointsGranted { get; } = new Subject<int>();
        public Subject<Unit> OnFactionsUnlocked { get; } = new Subject<Unit>();

        public int GetBasePreparationPoints()
        {
            return Settings.embarkConfig.preparationPoints + Perks.bonusPreparationPoints;
        }

        public int GetSeasonRewardsAmount(int baseAmount)
        {
            // Never returns less than one. For example, a base of 2 with a bonus of -3 gives 1.
            return Mathf.Max(1, baseAmount + Perks.bonusSeasonRewardsAmount);
        }

        public int GetCaravansAmount()
        {
            // Also floors at one caravan, even when negative bonuses push the sum to zero or
            // below.
            return Mathf.Max(1, Settings.embarkConfig.initialCaravans + Perks.bonusCaravans);
        }

        public int GetUnlockedHubs()
        {
            // Caps the count at the number of hub tiers. For example, 5 unlocked hubs with 3 tiers
            // returns 3.
            return Mathf.Min(Perks.unlockedHubs, Settings.hubsTiers.Length);
        }

        public int GetEmbarkGoodsAmount(int baseAmount)
        {
            // The bonus is a fractional increase. For example, a base of 10 with a bonus of 0.25
            // gives RoundToInt(12.5), which is 12 because Unity rounds halves to the even number.
            return Mathf.RoundToInt(baseAmount * (1f + Perks.bonusEmbarkGoodsAmount));
        }

        public MetaCurrency GetMetaCurrencyGain(MetaCurrency currency)
        {
            // Returns a new currency with the same name and a scaled amount. For example, 15 with
            // a multiplier of 0.1 becomes RoundToInt(16.5), which is 16.
            return new MetaCurrency(
                name: currency.name,
                amount: Mathf.RoundToInt(currency.amount * (1f + Perks.currencyMultiplayer))
            );
        }

        public MetaCurrency GetMetaCurrencyGain(MetaCurrencyRef currencyRef)
        {
            return GetMetaCurrencyGain(currencyRef.ToCurrency());
        }

        public int GetMetaTradeRoutesLimit()
        {
            return IronmanService.MetaConfig.baseTradeRoutesLimit + Perks.bonusTradeRoutesLimit;
        }

        public bool AreTradeRoutesEnabled()
        {
            return Perks.tradeRoutesEnabled;
        }

        public bool IsDailyChallengeEnabled()
        {
            return Perks.dailyChallengeEnabled;
        }

        public bool IsCustomGameEnabled()
        {
            return Perks.customGameEnabled;
        }

        public bool IsConsumptionControlEnabled()
        {
            return Perks.consumptionControlEnabled;
        }

        public bool IsRainpunkEnabled()
        {
            return Perks.rainpunkEnabled;
        }

        public bool AreGoalsEnabled()
        {
            return Perks.goalsEnabled;
        }

        public bool IsHomeEnbabled()
        {
            return Perks.homeEnbabled;
        }

        public bool IsHomeDecorationUnlocked(CapitalHomeDecorationModel model)
        {
            return Perks.capitalHomeDecorations.Contains(model.Name);
        }

        public void GrantBonusCapitalVision(int amount)
        {
            // Both vision grants fire the same subject with only the amount, so listeners cannot
            // tell capital vision from towns vision.
            Perks.bonusCapitalVision += amount;
            OnBonusVisionChanged.OnNext(amount);
        }

        public void GrantBonusTownsVision(int amount)
        {
            Perks.bonusTownsVision += amount;
            OnBonusVisionChanged.OnNext(amount);
        }

        public void GrantBonusEmbarkRange(int amount)
        {
            // Unlike the other grants, no subject fires for embark range.
            Perks.bonusEmbarkRange += amount;
        }

        public void GrantBonusPreparationPoints(int amount)
        {
            Perks.bonusPreparationPoints += amount;
            OnBonusPreparationPointsGranted.OnNext(amount);
        }

        public void UnlockFaction(FactionModel faction)
        {
            // Duplicates are ignored, so the event fires only for a newly unlocked faction.
            if (Perks.unlockedFactions.Contains(faction.Name))
                return;

            Perks.unlockedFactions.Add(faction.Name);
            OnFactionsUnlocked.OnNext();
        }

        public bool IsRevealEffectUnlocked(string race)
        {
            return Perks.racesWithRevealEffect.Contains(race);
        }

        public bool AreHouseUpgradesUnlocked(HouseModel house)
        {
            return Perks.housesWithUpgrades.Contains(house.Name);
        }

        public bool AreMineUpgradesUnlocked()
        {
            return Perks.mineUpgradesEnabled;
        }

        public bool AreAnyStorageHaulersUnlocked()
        {
            // True when either kind of storage hauler is enabled.
            return AreMainStorageHaulersUnlocked() || AreSecondaryStorageHaulersUnlocked();
        }

        public bool AreMainStorageHaulersUnlocked()
        {
            return Perks.mainStorageHaulersEnabled;
        }

        public bool AreSecondaryStorageHaulersUnlocked()
        {
            return Perks.secondaryStorageHaulersEnabled;
        }
    }
}
