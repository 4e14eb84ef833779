/*
 * Holds meta perks that apply across runs. It gives base and adjusted amounts for preparation
 * points, season rewards, embark goods and caravans. Feature flags cover trade routes, consumption
 * control, daily challenges, custom games, rainpunk, goals and home. There are unlock checks for
 * decorations, reveal effects, house and mine upgrades and storage haulers. Grants of bonus
 * vision, embark range and preparation points are announced through subjects.
 */
using System;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Meta;
using Rendania.WorldMap;
using Rendania.WorldMap.Model;
using UniRx;

namespace Rendania.Services
{
    public interface IMetaPerksService : IMetaService, IService
    {
        Subject<Int32> OnBonusVisionChanged { get; }
        Subject<Int32> OnBonusPreparationPointsGranted { get; }
        Subject<Unit> OnFactionsUnlocked { get; }

        int GetBasePreparationPoints();
        /// <summary>
        /// Takes a base amount and returns the int to use in its place, and GetEmbarkGoodsAmount
        /// has the same shape.
        /// </summary>
        int GetSeasonRewardsAmount(int baseAmount);
        int GetEmbarkGoodsAmount(int baseAmount);
        int GetCaravansAmount();
        int GetUnlockedHubs();
        /// <summary>
        /// A currency gain can be asked for with a concrete currency or with a currency reference.
        /// </summary>
        MetaCurrency GetMetaCurrencyGain(MetaCurrency currency);
        MetaCurrency GetMetaCurrencyGain(MetaCurrencyRef currencyRef);

        int GetMetaTradeRoutesLimit();
        bool AreTradeRoutesEnabled();
        bool IsConsumptionControlEnabled();
        bool IsDailyChallengeEnabled();
        bool IsCustomGameEnabled();
        bool IsRainpunkEnabled();
        bool AreGoalsEnabled();
        bool IsHomeEnbabled();
        bool IsHomeDecorationUnlocked(CapitalHomeDecorationModel model);
        bool IsRevealEffectUnlocked(string race);
        bool AreHouseUpgradesUnlocked(HouseModel house);
        bool AreMineUpgradesUnlocked();
        bool AreAnyStorageHaulersUnlocked();
        bool AreMainStorageHaulersUnlocked();
        bool AreSecondaryStorageHaulersUnlocked();

        /// <summary>
        /// Each grant takes an int amount, and OnBonusVisionChanged carries an Int32.
        /// </summary>
        void GrantBonusCapitalVision(int amount);
        void GrantBonusTownsVision(int amount);
        void GrantBonusEmbarkRange(int amount);
        void GrantBonusPreparationPoints(int amount);
        void UnlockFaction(FactionModel faction);
    }
}
