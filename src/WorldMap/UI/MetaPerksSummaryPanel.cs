/*
 * Lists the player's accumulated meta perk bonuses as label and value rows, rebuilt each time the
 * panel is enabled. Each SetUpSlot call takes the next slot from the list by a running counter, so
 * the order of the calls below is the display order. Values are formatted by kind: whole counts
 * with an explicit sign, time as minutes and seconds, and rates as percentages.
 */
using Rendania.View.HUD;
using Rendania.Model.State;
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.WorldMap.UI
{
	public class MetaPerksSummaryPanel : MB
	{
		[SerializeField]
		private List<LabelValueSlot> slots;

		/// <summary>
		/// Index of the next free slot; reset before each rebuild so rows start again at 0.
		/// </summary>
		private int usedSlots;


		private MetaPerksState Perks => MetaStateService.Perks;


		private void OnEnable()
		{
			// Runs on every enable, so the values reflect the perk state at the moment the panel
			// opens.
			SetUpSlots();
		}

		private void SetUpSlots()
		{
			ResetCounter();

			SetUpSlot("Label_MetaReward_ReputationReward", FromatAsInt(Perks.bonusReputationRewardsPicks));
			SetUpSlot("Label_MetaReward_PreparationPoint", FromatAsInt(Perks.bonusPreparationPoints));
			SetUpSlot("Label_MetaReward_CornerstoneChoices", FromatAsInt(Perks.bonusSeasonRewardsAmount));
			SetUpSlot("Label_Upgrade_CaravanSlot", FromatAsInt(Perks.bonusCaravans));
			SetUpSlot("Label_Upgrade_TradeRoutesLimit", FromatAsInt(Perks.bonusTradeRoutesLimit));
			SetUpSlot("Label_Upgrade_CitadelVision", FromatAsInt(Perks.bonusCapitalVision));
			SetUpSlot("Label_Upgrade_TownVision", FromatAsInt(Perks.bonusTownsVision));
			SetUpSlot("Label_Upgrade_EmbarkRange", FromatAsInt(Perks.bonusEmbarkRange));
			SetUpSlot("Label_MetaReward_Merch", FromatAsInt(Perks.bonusTraderMerchSlots));

			SetUpSlot("Label_MetaReward_Stat_DepositsCharges", FromatAsInt(Perks.rawDepositsChargesBonus));
			SetUpSlot("Label_MetaReward_BuildingStorage", FromatAsInt(Perks.globalBuildingStorageBonus));
			SetUpSlot("Label_MetaReward_CornerstoneReroll", FromatAsInt(Perks.bonusCornerstonesRerolls));
			SetUpSlot("Label_MetaReward_GracePeriod", FormatAsTime(Perks.bonusGracePeriod));
			SetUpSlot("Label_MetaReward_WorkerCapacity", FromatAsInt(Perks.globalCapacityBonus));
			SetUpSlot("Label_MetaReward_FarmRange", FromatAsInt(Perks.bonusFarmArea));
			SetUpSlot("Label_Reward_MetaGoods", FormatAsPerc(Perks.currencyMultiplayer));
			SetUpSlot("Label_MetaReward_Stat_MerchandisePrice", FormatAsPerc(Perks.traderMerchandisePriceBonusRates));
			SetUpSlot("Label_MetaReward_Stat_TraderSpeed", FormatAsPerc(Perks.tradersIntervalBonusRate));
			SetUpSlot("Label_MetaReward_Stat_ReputationPenaltyRate", FormatAsPerc(Perks.reputationPenaltyBonusRate));
			SetUpSlot("Label_MetaReward_Stat_GlobalSpeed", FormatAsPerc(Perks.globalSpeedBonusRate));
			SetUpSlot("Label_MetaReward_Stat_FuelBurningTime", FormatAsPerc(Perks.fuelConsumptionBonusRate));
			SetUpSlot("Label_MetaReward_NewcomerGoods", FormatAsPerc(Perks.newcommersGoodsBonusRate));
			SetUpSlot("Label_MetaReward_Stat_GlobalProductionSpeed", FormatAsPerc(Perks.globalProductionSpeedBonusRate));
			SetUpSlot("Label_MetaReward_SacrificeCost", FormatAsPerc(Perks.hearthSacraficeTimeBonusRate));
			SetUpSlot("Label_MetaReward_Stat_EmbarkGoodsAmount", FormatAsPerc(Perks.bonusEmbarkGoodsAmount));
			SetUpSlot("Label_MetaReward_Stat_GlobalExtraProductionChance", FormatAsPerc(Perks.globalExtraProductionChanceBonus));
		}

		/// <summary>
		/// Example: 3 gives "+3" and -2 gives "-2", while 0 falls into the first section and shows
		/// "+0".
		/// </summary>
		private string FromatAsInt(int value)
			=> string.Format("{0:+0;-0}", value);


		/// <summary>
		/// The value is rounded with RoundToPerc before TextsService turns it into a percentage
		/// string.
		/// </summary>
		private string FormatAsPerc(float value)
			=> TextsService.GetPercentage(value.RoundToPerc(), true, true);


		private string FormatAsTime(float value)
			=> RichTextService.GetMinSecTimer(value);


		private void ResetCounter()
		{
			usedSlots = 0;
		}

		private void SetUpSlot(string labelKey, object value)
		{
			// The counter moves on after the slot is fetched, and value arrives as a string from
			// the formatters, so ToString passes it through unchanged.
			this.GetOrCreate(slots, usedSlots++).SetUp(GetText(labelKey), value.ToString());
		}

		private void EditorSetUp()
		{
			this.EnsureArray(slots, out slots);
		}
	}
}
