/*
 * Holds a tree of nested static classes whose members are fixed identifier strings, grouped under
 * the screen, panel or game topic each class is named after. Nothing here computes, loads or
 * checks text: every member is a string literal that other code reads by its qualified name, such
 * as Texts.UI.OrdersHUD.RewardsKey. The top-level fields and a few groups are plain static fields,
 * and the rest are const, which changes what happens when a value is edited. Many values occur in
 * more than one group, and each occurrence is a separate member, so editing one leaves the others
 * unchanged.
 */
namespace Rendania {
	/// <summary>
	/// This class is static, so it cannot be instantiated or inherited, and its only state is the
	/// fields below. Their values come from field initializers that run before first use. The
	/// top-level fields are public static string without readonly, so any assignment at run time
	/// changes the value every later reader sees, including readers in other classes.
	/// </summary>
	public static class Texts {

		/// <summary>
		/// None here is a different member from RarityKeys.None, which holds a different string.
		/// Code written inside RarityKeys that says just None gets RarityKeys.None, because the
		/// innermost class wins name lookup. Code elsewhere that means this field should write
		/// Texts.None.
		/// </summary>
		public static string NA = "Common_NA";
		public static string None = "Common_None";
		public static string Loading = "Common_Loading";

		/// <summary>
		/// The same three words, Drizzle, Clearance and Storm, end the three Homless_ entries in
		/// Villagers.Thoughts. The two sets are independent literals, so adding or renaming one
		/// here changes nothing there unless that set is edited by hand too.
		/// </summary>
		public static string Drizzle = "Common_Drizzle";
		public static string Clearance = "Common_Clearance";
		public static string Storm = "Common_Storm";

		/// <summary>
		/// The digit at the end of each value equals the digit in the field name, 1 through 4.
		/// These are four separate fields, not an array, so there is no index lookup and no bounds
		/// check. A fifth quarter would need a new field, and no code in this file would notice its
		/// absence.
		/// </summary>
		public static string Quarter1 = "Common_Quarter_1";
		public static string Quarter2 = "Common_Quarter_2";
		public static string Quarter3 = "Common_Quarter_3";
		public static string Quarter4 = "Common_Quarter_4";

		/// <summary>
		/// These two use a GameUI_General_ segment instead of the Common_ prefix of their
		/// neighbours. The prefix is only part of the stored string and has no effect on how the
		/// field is reached from C#.
		/// </summary>
		public static string On = "GameUI_General_On";
		public static string Off = "GameUI_General_Off";

		public static string Ascension = "Common_Ascension";
		public static string SealFragments = "WorldUI_SealFragments_Name";

		/// <summary>
		/// IronmanLocked is exactly the Ironman value with _Locked appended. The two are still
		/// separate literals, so editing Ironman does not update IronmanLocked.
		/// </summary>
		public static string Ironman = "Common_Ironman";
		public static string IronmanLocked = "Common_Ironman_Locked";

		/// <summary>
		/// This holds the same string as CustomGamePopupTexts.LockedInDemo,
		/// DailyChallengePopupTexts.LockedInDemo and GoalsPopupTexts.LockedInDemo. Those three are
		/// const copies, so assigning a new value to this static field at run time does not reach
		/// them, and editing one of them does not change this field.
		/// </summary>
		public static string LockedInDemo = "WorldUI_CapitalPanel_LockedText";
		/// <summary>
		/// Same string as UI.CapitalHUDTexts.LevelText. This one is a static field and that one is
		/// const, so only this one can be reassigned at run time.
		/// </summary>
		public static string Level = "WorldUI_CapitalPanel_Level";

		public static string Other = "Common_Other";
		public static string Unkwnon = "Common_Unknown";
		public static string Hidden = "Common_Hidden";

		/// <summary>
		/// The value ends with an underscore, so appending an action name yields a complete
		/// identifier. For example, this prefix followed by RecipesPopup gives
		/// MenuUI_KeyBindings_Action_RecipesPopup, the exact value of
		/// UI.RecipesPopupTexts.PopupButtonTooltipKey. Removing the trailing underscore would make
		/// every such join run the two parts together.
		/// </summary>
		public static string KeyBindingActionPrefix = "MenuUI_KeyBindings_Action_";

		/// <summary>
		/// Each of the five values is FileSave_ followed by a name ending in Save or Layouts. They
		/// are static fields rather than const, so code compiled against them reads the current
		/// value at run time instead of carrying a copy of the literal.
		/// </summary>
		public static class SaveFiles {
			public static string MetaSaveNameKey = "FileSave_MetaSave";
			public static string WorldNameKey = "FileSave_WorldSave";
			public static string ProfilesNameKey = "FileSave_ProfilesSave";
			public static string GameSaveNameKey = "FileSave_GameSave";
			public static string CustomGamesLayoutsNameKey = "FileSave_CustomGamesLayouts";
		}

		/// <summary>
		/// The members come in three pairs. In each pair the _Handheld field holds the plain
		/// field's value plus one more trailing segment. The plain LMB, RMB and MMB values are also
		/// held, as const copies, by OptionsPopupTexts.LMBKey, RMBKey and MMBKey.
		/// </summary>
		public static class MainInputTexts {
			public static string LMB = "GameUI_Common_HotkeyLMB";
			public static string LMB_Handheld = "GameUI_Common_HotkeyLMB_SteamDeck";
			public static string RMB = "GameUI_Common_HotkeyRMB";
			public static string RMB_Handheld = "GameUI_Common_HotkeyRMB_SteamDeck";
			public static string MMB = "GameUI_Common_HotkeyMMB";
			public static string MMB_Handheld = "GameUI_Common_HotkeyMMB_SteamDeck";
		}

		/// <summary>
		/// Seven rarity strings, each Rarity_ plus the field name. These are fields, not an enum,
		/// so their declaration order carries no value that code can compare or sort by. Ranking
		/// rarities would need its own mapping elsewhere.
		/// </summary>
		public static class RarityKeys {
            public static string None = "Rarity_None";
            public static string Common = "Rarity_Common";
            public static string Uncommon = "Rarity_Uncommon";
            public static string Rare = "Rarity_Rare";
            public static string Epic = "Rarity_Epic";
            public static string Legendary = "Rarity_Legendary";
            public static string Mythic = "Rarity_Mythic";
        }

		/// <summary>
		/// Capital is the only direct member. Everything else in UI lives in nested classes, most
		/// of them static and most holding const strings. BuildingPanelTexts mixes both kinds, and
		/// TwitchHUDTexts and WorldCalendarDisplayTexts are not static.
		/// </summary>
		public static class UI {
			public static string Capital = "WorldUI_Map_Capital";

			public static class BuildingPanelTexts {
				/// <summary>
				/// Unlike the fields after it in this class, this is const. The compiler copies its
				/// value into every place that uses it, and it can serve as a switch case label or
				/// an attribute argument. A caller built in another assembly keeps the old literal
				/// until that assembly is rebuilt.
				/// </summary>
				public const string FreeToMoveKey = "GameUI_BuildingPreview_FreeToMoveDesc";

				/// <summary>
				/// The three MoveButton strings share one prefix and differ only in their last
				/// segments: Desc, CantAfford_Desc and FreeSufix. They are static fields, so their
				/// current values are read at each use.
				/// </summary>
				public static string MoveButton_TooltipDesc = "GameUI_BuildingPanel_MoveButton_Tooltip_Desc";
				public static string MoveButton_TooltipCantAffordDesc = "GameUI_BuildingPanel_MoveButton_Tooltip_CantAfford_Desc";
				public static string MoveButton_TooltipDesc_FreeSufix = "GameUI_BuildingPanel_MoveButton_Tooltip_FreeSufix";

				/// <summary>
				/// There are two labels, Sleep and WakeUp, and two tooltip descriptions.
				/// SleepButton_TooltipDesc_Default holds a value whose last segment is Regular, so
				/// search for Regular rather than Default when tracing this string.
				/// </summary>
				public static string SleepButton_Label_Sleep = "GameUI_BuildingPanel_SleepButton_Label_Sleep";
				public static string SleepButton_Label_WakeUp = "GameUI_BuildingPanel_SleepButton_Label_WakeUp";
				public static string SleepButton_TooltipDesc_Construction = "GameUI_BuildingPanel_SleepButton_Tooltip_Construction";
				public static string SleepButton_TooltipDesc_Default = "GameUI_BuildingPanel_SleepButton_Tooltip_Regular";
			}

			/// <summary>
			/// This class is not marked static, unlike most of its siblings, so new
			/// TwitchHUDTexts() compiles and produces an object with no data. Its const members are
			/// reached only through the type name, never through an instance.
			/// </summary>
			public class TwitchHUDTexts {
				public const string NoEffectHeader = "GameUI_TwitchHUD_Tooltip_NoEffect_Header";
				public const string NoEffectDesc = "GameUI_TwitchHUD_Tooltip_NoEffect_Desc";

				public const string NoPlayerLabel = "GameUI_TwitchHUD_Tooltip_NoPlayer_Label";
			}

			/// <summary>
			/// Also a non-static class holding only const members. It groups the calendar bar
			/// tooltip, three finish-button tooltips, the forfeit tooltip, four cycle-over headers
			/// and the skip-decision popup texts.
			/// </summary>
			public class WorldCalendarDisplayTexts {
				public const string BarTooltipHeaderKey = "WorldUI_MetaCalendar_MainTooltip_Header";
				public const string BarTooltipDescKey = "WorldUI_MetaCalendar_MainTooltip_Desc";

				public const string FinishButtonTooltipDefaultKey = "WorldUI_MetaCalendar_EndCycleTooltip";
				public const string FinishButtonTooltipTooEarlyKey = "WorldUI_MetaCalendar_FinishButton_ToEarly";
				public const string FinishButtonTooltipIronmanKey = "WorldUI_MetaCalendar_EndCycleTooltip_Ironman";

				/// <summary>
				/// ForfeitTooltiHeaderKey holds the same string as
				/// GameMenuPopup.AbandonPopupHeader_Ironman. Both are const, so each use site
				/// compiles in its own copy, and changing one leaves the other as it was.
				/// </summary>
				public const string ForfeitTooltiHeaderKey = "GameUI_GameMenu_AbandonIronman_PopupHeader";
				public const string ForfeitTooltiDescKey = "WorldUI_MetaCalendar_IronmanForfeitTooltip_Desc";

				/// <summary>
				/// CycleOverHeaderKey equals DailyChallengePopupTexts.CycleOver.
				/// PreSealHeaderKey_Demo is PreSealHeaderKey with _Demo appended. The two are
				/// independent literals.
				/// </summary>
				public const string CycleOverHeaderKey = "WorldUI_CycleOverHeader";
				public const string PreSealHeaderKey = "WorldUI_CycleOverHeader_PreSeal";
				public const string PreSealHeaderKey_Demo = "WorldUI_CycleOverHeader_PreSeal_Demo";
				public const string IronmanOverHeaderKey = "WorldUI_CycleOverHeader_Ironman";

				public const string SkipDecisionHeader = "WorldUI_MetaCalendar_EarlyFinishDecision_Header";
				public const string SkipDecisionDesc = "WorldUI_MetaCalendar_EarlyFinishDecision_Desc";
			}

			/// <summary>
			/// PickButton_Regular holds the same value as OrderPickSlotTexts.PickKey,
			/// GameUI_Orders_PickButton. The other three strings use the GameUI_AltarPanel_
			/// pattern, one per Regular and Upgrade case for the button and its tooltip.
			/// </summary>
			public static class AltarPanelTexts {
				public const string PickButtonTooltip_RegularDesc = "GameUI_AltarPanel_PickTooltip_RegularDesc";
				public const string PickButtonTooltip_UpgradeDesc = "GameUI_AltarPanel_PickTooltip_UpgradeDesc";
				public const string PickButton_Regular = "GameUI_Orders_PickButton";
				public const string PickButton_Upgrade = "GameUI_AltarPanel_PickButton_Upgrade";
            }

			/// <summary>
			/// Two corruption counter strings, a long one and a Short one, are followed by a limit
			/// tooltip and two overlay labels. LimitLockedTooltip uses a BlightPost segment, not
			/// BlightPanel like the others.
			/// </summary>
			public static class BlightPanelTexts {
				public const string CorruptionCounterKey = "GameUI_BlightPanel_Corruption";
				public const string CorruptionCounterShortKey = "GameUI_BlightPanel_CorruptionShort";

				public const string LimitLockedTooltip = "GameUI_BlightPost_LimitLocked";

				public const string OverlayHearthKey = "GameUI_BlightOverlay_Hearth";
				public const string OverlaySourceKey = "GameUI_BlightOverlay_Source";
            }

			public static class BuildButtonTooltipTexts {
				public const string BuildedAmountKey = "GameUI_BuildingSlotTooltip_BuildingCounter";
			}

			public static class BuildingPreviewTexts {
				public const string UnmovableKey = "GameUI_BuildingPreview_UnmovableDesc";
				public const string MoveableCostKey = "GameUI_BuildingPreview_MovableCostDesc";
				public const string SizeKey = "GameUI_BuildingPreview_Size";
			}

			/// <summary>
			/// RemovalPopupHeaderKey holds the same string as
			/// GameResultPopup.ContinuePopup_HeaderKey and
			/// ResourcesRemovalTexts.RemovalPopupHeaderKey. There are three const copies, so a new
			/// header value must be written into each of them to keep them equal.
			/// </summary>
			public static class BuildingRemovalTexts {
				public const string RemovalPopupHeaderKey = "GameUI_BuildingRemovalPopup_Header";

				public const string RemovalPopupDescKey = "GameUI_BuildingRemovalPopup_Description";
				/// <summary>
				/// There are two description bodies, general and None, and two values whose last
				/// segment is Sufix, one for Cysts and one for the key. All four share the
				/// GameUI_BuildingRemovalPopup_ prefix.
				/// </summary>
				public const string RemovalPopupDescNoneKey = "GameUI_BuildingRemovalPopup_None_Description";
				public const string RemovalPopupDescCystsKey = "GameUI_BuildingRemovalPopup_CystsSufix";
				public const string RemovalPopupDescShiftKey = "GameUI_BuildingRemovalPopup_KeySufix";
			}

			/// <summary>
			/// There are three button captions, one each for the CanBeUnloaded, Unloading and Empty
			/// field names. Their values end in Deliver, InProcess and Empty.
			/// </summary>
			public static class BuildingStoragePanel {
				public const string ButtonText_CanBeUnloaded = "GameUI_BuildingPanel_Storage_Deliver";
				public const string ButtonText_Unloading = "GameUI_BuildingPanel_Storage_InProcess";
				public const string ButtonText_Empty = "GameUI_BuildingPanel_Storage_Empty";
			}

			/// <summary>
			/// The two prompts, close and confirm, each have a Title and a Desc. Label_Rewards
			/// holds a value ending in CategoryLabel_Other, so the field name and the string's last
			/// segment differ. Search by value when tracing where that label comes from.
			/// </summary>
			public static class BuildingsPickScreenTexts {
				public const string ClosePrompt_Title = "MenuUI_BuildingsPick_ClosePrompt_Header";
				public const string ClosePrompt_Desc = "MenuUI_BuildingsPick_ClosePrompt_Description";
				public const string ConfirmPrompt_Title = "MenuUI_BuildingsPick_ConfirmPrompt_Header";
				public const string ConfirmPrompt_Desc = "MenuUI_BuildingsPick_ConfirmPrompt_Description";

				public const string Label_Rewards = "MenuUI_BuildingsPick_CategoryLabel_Other";
				public const string Label_All = "MenuUI_BuildingsPick_CategoryLabel_All";

				public const string LockedByRaceKey = "MenuUI_BuildingsPick_LockedByRace";

				public const string BiomePanelButtonKey = "MenuUI_BuildingsPick_BiomePanelButton";
				public const string CaravansPanelButtonKey = "MenuUI_BuildingsPick_CaravansPanelButton";
				
				/// <summary>
				/// The two preparation-point tooltip strings use a GameUI_ prefix, while everything
				/// else in this class uses MenuUI_. Both are still plain const members of the same
				/// class.
				/// </summary>
				public const string PreparationPointsTooltipHeaderKey = "GameUI_BuildingsPickScreen_Points_Tooltip_Header";
				public const string PreparationPointsTooltipDescKey = "GameUI_BuildingsPickScreen_Points_Tooltip_Desc";
			}

			public static class CalendarDisplay {
				public const string TooltipDescription = "GameUI_Calendar_TooltipDescription";
			}

			/// <summary>
			/// LevelText equals Texts.Level, but this copy is const and that one is a static field.
			/// A run-time assignment to Texts.Level leaves this value unchanged.
			/// </summary>
			public static class CapitalHUDTexts {
				public const string LevelText = "WorldUI_CapitalPanel_Level";
				public const string ExpText = "WorldUI_CapitalPanel_Exp";

				public const string HomeButtonTooltip = "WorldUI_HomePopupButton_LockedTooltip";
			}

			/// <summary>
			/// Field names here begin with a lowercase letter, unlike the rest of the file. C#
			/// names are case-sensitive, so callers must match the exact casing. Values start with
			/// Label_MetaReward_, Label_Upgrade_ or Label_Reward_, with no single prefix shared by
			/// all.
			/// </summary>
			public static class CapitalMetaPerksSummaryPanelTexts {
				public const string bonusReputationRewardsPicks = "Label_MetaReward_ReputationReward";
				public const string bonusPreparationPoints = "Label_MetaReward_PreparationPoint";
				public const string bonusSeasonRewardsAmount = "Label_MetaReward_CornerstoneChoices";
				public const string bonusCaravans = "Label_Upgrade_CaravanSlot";
				public const string bonusTradeRoutesLimit = "Label_Upgrade_TradeRoutesLimit";
				public const string bonusCapitalVision = "Label_Upgrade_CitadelVision";
				public const string bonusTownsVision = "Label_Upgrade_TownVision";
				public const string bonusEmbarkRange = "Label_Upgrade_EmbarkRange";
				public const string bonusTraderMerchSlots = "Label_MetaReward_Merch";
				public const string rawDepositsChargesBonus = "Label_MetaReward_Stat_DepositsCharges";
				public const string globalBuildingStorageBonus = "Label_MetaReward_BuildingStorage";
				public const string bonusCornerstonesRerolls = "Label_MetaReward_CornerstoneReroll";
				public const string bonusGracePeriod = "Label_MetaReward_GracePeriod";
				public const string globalCapacityBonus = "Label_MetaReward_WorkerCapacity";
				public const string bonusFarmArea = "Label_MetaReward_FarmRange";

				public const string currencyMultiplayer = "Label_Reward_MetaGoods";

				/// <summary>
				/// The bonus entries up to this point are counts and ranges. Those from here on
				/// carry Rate in most names, and several of their values include a Stat_ segment.
				/// </summary>
				public const string tradersstringervalBonusRate = "Label_MetaReward_Stat_TraderSpeed";
				public const string traderSellPriceBonusRates = "Label_MetaReward_Prices";
				public const string traderMerchandisePriceBonusRates = "Label_MetaReward_Stat_MerchandisePrice";
				/// <summary>
				/// traderSpeedRate holds the same string as tradersstringervalBonusRate above,
				/// Label_MetaReward_Stat_TraderSpeed. Both fields yield one identical value.
				/// </summary>
				public const string traderSpeedRate = "Label_MetaReward_Stat_TraderSpeed";
				public const string reputationPenaltyBonusRate = "Label_MetaReward_Stat_ReputationPenaltyRate";
				public const string globalSpeedBonusRate = "Label_MetaReward_Stat_GlobalSpeed";
				public const string fuelConsumptionBonusRate = "Label_MetaReward_Stat_FuelBurningTime";
				public const string newcommersGoodsBonusRate = "Label_MetaReward_NewcomerGoods";
				public const string globalProductionSpeedBonusRate = "Label_MetaReward_Stat_GlobalProductionSpeed";
				public const string hearthSacraficeTimeBonusRate = "Label_MetaReward_SacrificeCost";
				public const string farmingBonusRate = "Label_MetaReward_FarmingSpeed";
				public const string constructionSpeedBonusRate = "Label_MetaReward_ConstructionTime";
				public const string relicsWorkingSpeedBonusRate = "Label_MetaReward_GladeEventTime";
				public const string bonusEmbarkGoodsAmount = "Label_MetaReward_Stat_EmbarkGoodsAmount";
				public const string globalExtraProductionChanceBonus = "Label_MetaReward_Stat_GlobalExtraProductionChance";
			}

			/// <summary>
			/// LevelText equals GameResultPopup.LevelKey. Both are const and independent copies.
			/// </summary>
			public static class CapitalStructureTooltip {
				public const string LevelText = "WorldUI_CapitalStructure_Level";
			}

			/// <summary>
			/// There are two requirement strings, level and upgrades, and two progress strings for
			/// the same two things. All four share the WorldUI_CapitalPanel_ prefix.
			/// </summary>
			public static class CapitalUpgradeLevelBadge {
				public const string LevelText = "WorldUI_CapitalPanel_RequredLevel";
				public const string UpgradesText = "WorldUI_CapitalPanel_RequiredUpgrades";

				public const string LevelProgressText = "WorldUI_CapitalPanel_Progress_Level";
				public const string UpgradesProgressText = "WorldUI_CapitalPanel_Progress_RequiredUpgrades";
			}

			/// <summary>
			/// Tooltip_Default comes from a MetaReward_ value, while the Blocked and LockedInMeta
			/// tooltips use GameUI_ConsumptionPopupButton_. These three strings are the only
			/// members of the class.
			/// </summary>
			public static class ConsumptionPopupButtonTexts {
				public const string Tooltip_Default = "MetaReward_ConsumptionControlActivation_Name";
				public const string Tooltip_Blocked = "GameUI_ConsumptionPopupButton_Blocked";
				public const string Tooltip_LockedInMeta = "GameUI_ConsumptionPopupButton_LockedInMeta_Desc";
			}

			/// <summary>
			/// The save and load buttons and their two headers come in matching pairs. LastModified
			/// and the name placeholder have no pair.
			/// </summary>
			public static class CustomGameLayoutsPopupTexts {
				public const string SaveButton = "WorldUI_CustomGames_Save";
				public const string LoadButton = "WorldUI_CustomGames_Load";

				public const string SaveHeader = "WorldUI_CustomGamesLayout_Header_Save";
				public const string LoadHeader = "WorldUI_CustomGamesLayout_Header_Load";

				public const string LastModified = "WorldUI_CustomGamesLayout_LastModified";

				public const string NameInputPlaceholderKey = "WorldUI_CustomGamesLayout_NamePlaceholder";
			}

			/// <summary>
			/// LockedInDemo duplicates Texts.LockedInDemo as a const. There are three modifier-type
			/// strings, WorldMap, Difficulty and Daily, two blight labels and two seasonal-effect
			/// strings, Pick and Slider.
			/// </summary>
			public static class CustomGamePopupTexts {
				public const string NotUnlocked = "WorldUI_CustomGames_ButtonLocked";
				public const string LockedInDemo = "WorldUI_CapitalPanel_LockedText";

				public const string ModifierType_WorldMap = "WorldUI_CustomGames_Modifiers_WorldMap";
				public const string ModifierType_Difficulty = "WorldUI_CustomGames_Modifiers_Difficulty";
				public const string ModifierType_Daily = "WorldUI_CustomGames_Modifiers_Daily";

				public const string BlightFootprintLabel = "WorldUI_CustomGame_Blight_Footprint";
				public const string BlightCorruptionLabel = "WorldUI_CustomGame_Blight_Corruption";

				public const string SeasonalEffects_Pick = "WorldUI_CustomGames_SeasonalEffects_Pick";
				public const string SeasonalEffects_Slider = "WorldUI_CustomGames_SeasonalEffects_Slider";
			}

			public static class CyclePerksHUDTexts {
				public const string DurationSufix = "WorldUI_CyclePerksHUD_GamesLeftSufix";
			}

			/// <summary>
			/// CycleOver equals WorldCalendarDisplayTexts.CycleOverHeaderKey, and LockedInDemo
			/// equals Texts.LockedInDemo. Both are const copies that do not follow changes to those
			/// members.
			/// </summary>
			public static class DailyChallengePopupTexts {
				public const string TimeLeftKey = "WorldUI_DailyChallenge_TimeLeft";
				public const string NotUnlocked = "WorldUI_DailyChallange_ButtonLocked";
				public const string LockedInDemo = "WorldUI_CapitalPanel_LockedText";
				public const string CycleOver = "WorldUI_CycleOverHeader";
			}

			public static class DemoAdPopupTexts {
				public const string MoreKey = "Demo_EndScreen_Feature_ListMore";
			}

			/// <summary>
			/// There are three header and description pairs: Loading, Validate and SavesIO. The
			/// SavesIO pair uses a GameUI_SaveFailPopup_ value rather than the GameUI_ErrorPopup_
			/// pattern of the other two.
			/// </summary>
			public static class ErrorPopupTexts {
				public const string Loading_HeaderKey = "GameUI_ErrorPopup_Header";
				public const string Loading_DescKey = "GameUI_ErrorPopup_Description";

				public const string Validate_HeaderKey = "GameUI_ErrorPopup_ValidationRequired_Header";
				public const string Validate_DescKey = "GameUI_ErrorPopup_ValidationRequired_Description";

				public const string SavesIO_HeaderKey = "GameUI_SaveFailPopup_Header";
				public const string SavesIO_DescKey = "GameUI_SaveFailPopup_Desc";
			}

			public static class EtherealDecisionPopupTexts {
				public const string HeaderKey = "GameUI_EtherealDecisionPopup_Header";
				public const string DescKey = "GameUI_EtherealDecisionPopup_Desc";
				public const string OrderDescKey = "GameUI_EtherealDecisionPopup_Order_Desc";
            }

			public static class ExtractorPanelTexts {
				public const string TankCapacityKey = "GameUI_ExtractorPanel_TankCapacity";
			}

			public static class FarmPanel {
				public const string FieldsCounter = "GameUI_FarmPanel_FieldsCounter";
				public const string PlowedFieldsCounter = "GameUI_FarmPanel_PlowedFieldsCounter";

				public const string PlowedFieldsTooltip_Header = "GameUI_FarmPanel_PlowedFieldsTooltip_Header";
				public const string PlowedFieldsTooltip_Desc = "GameUI_FarmPanel_PlowedFieldsTooltip_Desc";
			}

			public static class FavoringButtonTexts {
				public const string TooltipDefault_Header = "GameUI_UnfairTreatment_Header";
				public const string TooltipDefault_Desc = "GameUI_UnfairTreatment_Description";

				public const string TooltipNotEnough_Desc = "GameUI_UnfairTreatment_NotEnoughRaces_Description";
				public const string TooltipBlocked_Desc = "GameUI_UnfairTreatment_Blocked_Description";
			}

			/// <summary>
			/// The abandon popup has three header and description pairs, Default, Ironman and
			/// Finished. The Finished pair's values use a MoveOn segment.
			/// AbandonPopupHeader_Ironman equals WorldCalendarDisplayTexts.ForfeitTooltiHeaderKey.
			/// </summary>
			public static class GameMenuPopup {
				public const string AbandonPopupHeader_Default = "GameUI_GameMenu_Abandon_PopupHeader";
				public const string AbandonPopupDesc_Default = "GameUI_GameMenu_Abandon_PopupDesc";

				public const string AbandonPopupHeader_Ironman = "GameUI_GameMenu_AbandonIronman_PopupHeader";
				public const string AbandonPopupDesc_Ironman = "GameUI_GameMenu_AbandonIronman_PopupDesc";

				public const string AbandonPopupHeader_Finished = "GameUI_GameMenu_MoveOn_PopupHeader";
				public const string AbandonPopupDesc_Finished = "GameUI_GameMenu_MoveOn_PopupDesc";

				/// <summary>
				/// There are three abandon button captions. AbandonButton_Tutorial takes its value
				/// from the MenuUI_Options_ range rather than GameUI_GameMenu_.
				/// </summary>
				public const string AbandonButton_Default = "GameUI_GameMenu_Abandon";
				public const string AbandonButton_Finished = "GameUI_GameMenu_MoveOn";
				public const string AbandonButton_Tutorial = "MenuUI_Options_SkipTutorial";
            
				public const string ReportButton = "GameUI_GameMenu_Feedback";

				/// <summary>
				/// RemoveProfilePopupHeader, ResetProgressPopupHeader and ResetProgressPopupDesc
				/// are duplicated as const copies in ProfilesPopup. Editing one here does not
				/// update those.
				/// </summary>
				public const string RemoveProfilePopupHeader = "GameUI_GameMenu_RemoveProfile_PopupHeader";
				public const string ResetProgressPopupHeader = "GameUI_GameMenu_ResetProgress_PopupHeader";

				public const string ResetProgressPopupDesc = "GameUI_GameMenu_ResetProgress_PopupDesc";

				public const string ReplayTutorialPopupHeader = "GameUI_GameMenu_ReplayTutorial_PopupHeader";
				public const string ReplayTutorialPopupDesc = "GameUI_GameMenu_ReplayTutorial_PopupDesc";
			}

			/// <summary>
			/// ContinuePopup_HeaderKey is the same string as
			/// BuildingRemovalTexts.RemovalPopupHeaderKey, even though this class is about game
			/// results.
			/// </summary>
			public static class GameResultPopup {
				public const string ContinuePopup_HeaderKey = "GameUI_BuildingRemovalPopup_Header";
				public const string ContinuePopup_DescKey = "GameUI_GameResult_Won_ContinuePopup_Description";

				public const string ProgressHeader_Rewards = "GameUI_GameResult_ProgressHeader_Rewards";
				public const string ProgressHeader_MaxLevel = "GameUI_GameResult_ProgressHeader_MaxLevel";

				public const string MenuButton_Default = "GameUI_GameResult_MenuButton";
				public const string MenuButton_Tutorial = "GameUI_GameResult_MenuButton_Tutorial";

				/// <summary>
				/// Headers cover Won and Lost, each with a plain form and a Seal form. Descriptions
				/// add two tutorial forms of Won. Lost has no tutorial form.
				/// </summary>
				public const string Header_Won = "GameUI_GameResult_Won_Header";
				public const string Header_Lost = "GameUI_GameResult_Lost_Header";
				public const string Header_Won_Seal = "GameUI_GameResult_Won_Seal_Header";
				public const string Header_Lost_Seal = "GameUI_GameResult_Lost_Seal_Header";

				public const string Desc_Won = "GameUI_GameResult_Won_Description";
				public const string Desc_Won_Tutorial = "GameUI_GameResult_Won_Tutorial_Description";
				public const string Desc_Won_Tutorial2 = "GameUI_GameResult_Won_Tutorial2_Description";
				public const string Desc_Won_Seal = "GameUI_GameResult_Won_Seal_Description";
				public const string Desc_Lost = "GameUI_GameResult_Lost_Description";
				public const string Desc_Lost_Seal = "GameUI_GameResult_Lost_Seal_Description";

				/// <summary>
				/// LevelKey reuses WorldUI_CapitalStructure_Level, the same value as
				/// CapitalStructureTooltip.LevelText.
				/// </summary>
				public const string TutorialRewardsHeaderKey = "GameUI_GameResult_TutorialUnlocks";
				public const string GoalsHeaderKey = "GameUI_GameResult_Deeds";
				public const string GainedExpKey = "GameUI_GameResult_GainedExp";
				public const string LevelKey = "WorldUI_CapitalStructure_Level";

				public const string Score_Label = "GameUI_GameResult_Score";
				public const string Score_Multiplier = "GameUI_GameResult_Multiplier";
			}

			/// <summary>
			/// Three pad button labels matching LMB, RMB and MMB, then two control labels and two
			/// zoom labels. All seven share the MenuUI_Options_GamepadBindingsTab_ prefix.
			/// </summary>
			public static class GamepadBindingsPanelTexts {
				public const string PadLMBKey = "MenuUI_Options_GamepadBindingsTab_LMB";
				public const string PadRMBKey = "MenuUI_Options_GamepadBindingsTab_RMB";
				public const string PadMMBKey = "MenuUI_Options_GamepadBindingsTab_MMB";

				public const string PointerControlKey = "MenuUI_Options_GamepadBindingsTab_PointerControl";
				public const string CameraControlKey = "MenuUI_Options_GamepadBindingsTab_CameraControl";

				public const string ZoomInKey = "MenuUI_Options_GamepadBindingsTab_ZoomIn";
				public const string ZoomOutKey = "MenuUI_Options_GamepadBindingsTab_ZoomOut";
			}

			/// <summary>
			/// Several values here come from other screens' ranges. TutorialKey comes from
			/// MenuUI_Options_, DailyChallangeKey from WorldUI_DailyChallenge_ and CustomGameKey
			/// from WorldUI_CustomGame_. Only three values use MenuUI_GamesHistory_.
			/// </summary>
			public static class GamesHistoryPopupTexts {
				public const string MissingTownName = "MenuUI_GamesHistory_MissingTownName";
				public const string TutorialKey = "MenuUI_Options_Gameplay_TutorialHeader";
				public const string RegularGameKey = "MenuUI_GamesHistory_RegularGame";
				public const string DailyChallangeKey = "WorldUI_DailyChallenge_Header";
				public const string CustomGameKey = "WorldUI_CustomGame_Header";
				public const string YearKey = "MenuUI_GamesHistory_Year";
			}

			/// <summary>
			/// The Danger and Forbidden icons each get a tooltip Header and Desc pair with matching
			/// GameUI_ prefixes.
			/// </summary>
			public static class GladeMarkerTexts {
				public const string DangerTooltipHeader = "GameUI_DangerIcon_Tooltip_Header";
				public const string DangerTooltipDesc = "GameUI_DangerIcon_Tooltip_Desc";

				public const string ForbiddenTooltipHeader = "GameUI_ForbiddenIcon_Tooltip_Header";
				public const string ForbiddenTooltipDesc = "GameUI_ForbiddenIcon_Tooltip_Desc";
			}

			public static class GladeTooltipTexts {
				public const string GrassName = "GameUI_GladeTooltip_Grass";
			}

			public static class GoalTooltipTexts {
				public const string ExpText = "WorldUI_GoalTooltip_Exp";
			}

			/// <summary>
			/// LockedInDemo duplicates Texts.LockedInDemo, and CategoryAllKey equals
			/// RecipesPopupTexts.CategoryAllKey. CompletedKey reuses a GameUI_Orders_ value.
			/// </summary>
			public static class GoalsPopupTexts {
				public const string NotUnlocked = "WorldUI_CapitalPanel_GoalsButton_LockedTooltip_Desc";
				public const string LockedInDemo = "WorldUI_CapitalPanel_LockedText";

				public const string ToCompleteKey = "WorldUI_GoalsPopup_Slot_ClickToComplete";
				public const string OnlyInCitadelKey = "WorldUI_GoalsPopup_Slot_OnlyInCitadel";
				
				public const string CompletedKey = "GameUI_Orders_CompletedLower";

				public const string CategoryAllKey = "GameUI_RecipesPopup_Categories_All";

				/// <summary>
				/// There are five OrderTypeKey_ entries. Tracked holds a Label_ string instead of
				/// following the GameUI_GoalsPopup_OrderType_ pattern of the other four.
				/// </summary>
				public const string OrderTypeKey_Recommended = "GameUI_GoalsPopup_OrderType_Recommended";
				public const string OrderTypeKey_Progress = "GameUI_GoalsPopup_OrderType_Progress";
				public const string OrderTypeKey_Alphabetical = "GameUI_GoalsPopup_OrderType_Alphabetical";
				public const string OrderTypeKey_Tracked = "Label_DeedsTracked";
				public const string OrderTypeKey_Achieves = "GameUI_GoalsPopup_OrderType_Achieves";
			}

			public static class GoodsHUDTexts {
				public const string CategoryTrendsTooltipDescriptionText = "GameUI_GoodsHUD_CategoryTrends_TooltipDescription";
				public const string GoodCategory_TooltipFooterKey = "GoodCategory_Desc";
			}

			/// <summary>
			/// There are four harvest slot descriptions, each GameUI_HUD_Harvest_ plus the field
			/// name's last part.
			/// </summary>
			public static class HarvestSlotTooltip {
				public const string DescText_Default = "GameUI_HUD_Harvest_Default";
				public const string DescText_Cancel = "GameUI_HUD_Harvest_Cancel";
				public const string DescText_NoCamps = "GameUI_HUD_Harvest_NoCamps";
				public const string DescText_NoForagers = "GameUI_HUD_Harvest_NoForagers";
            }

			/// <summary>
			/// The Corruption alert name and description use GameAlerts_Blight_ values, while
			/// CorruptionSummaryKey stays in the GameUI_HearthPanel_ range like the other members.
			/// </summary>
			public static class HearthPanelTexts {
				public const string NoEffects = "GameUI_HearthPanel_NoEffectsHeader";
				public const string EffectsBlocked = "GameUI_HearthPanel_EffectsBlockedHeader";

				public const string CurrentHubHeaderKey = "GameUI_HearthPanel_Hub_Current_Header";
				public const string HubRequirmenetsHeaderKey = "GameUI_HearthPanel_Hub_Next_Header";
				public const string HubRequirmenetsLastKey = "GameUI_HearthPanel_Hub_Next_LastReached";

				public const string CorruptionAlertNameKey = "GameAlerts_Blight_Alert";
				public const string CorruptionSummaryKey = "GameUI_HearthPanel_Blight_Summary";
				public const string CorruptionAlertDescKey = "GameAlerts_Blight_Description";
			}

			/// <summary>
			/// These values have no UI-range prefix such as GameUI_ or WorldUI_. Each one starts
			/// with the class's own base name.
			/// </summary>
			public static class HighestSealSaveUpgradePopupTexts {
				public const string PopupHeaderKey = "HighestSealSaveUpgradePopup_Header";
				public const string PopupDescKey = "HighestSealSaveUpgradePopup_Desc";

				public const string TransferButtonKey = "HighestSealSaveUpgradePopup_Transfer";
				public const string StartFreshButtonKey = "HighestSealSaveUpgradePopup_StartFresh";
			}

			public static class HighestWonSealHUDTexts {
				public const string TooltipDefaultKey = "WorldUI_CapitalPanel_SealPanel_Tooltip";
				public const string TooltipNoneKey = "WorldUI_CapitalPanel_SealPanel_Tooltip_None";
			}

			public static class HostilityHUDTexts {
                public const string MultiplierText = "GameUI_HostilityHUD_MultiplierHeader";
                public const string HostilityHeaderText = "GameUI_HostilityHUD_Hostility";
            }

			public static class HousePanel {
                public const string ResidentsCounter = "GameUI_HousePanel_ResidentsCounter";
                public const string ResidentTooltip_Default = "GameUI_HousePanel_ResidentTooltip_Default";
                public const string ResidentTooltip_Locked = "GameUI_HousePanel_ResidentTooltip_Locked";
            }

			public static class IngredientsMenuTexts {
				public const string SlotTooltipFootnoteKey = "GameUI_BuildingPanel_RecipesPanel_Ingredient_TooltipFootnote";
			}

			/// <summary>
			/// Win and loss each have a header. Loss has a suffix plus three reason strings,
			/// FailedRun, Years and Seal. The three counting stats borrow WorldUI_CycleEnd_Stats_
			/// values, and only the two averages use WorldUI_IronmanResult_Stats_.
			/// </summary>
			public static class IronmanResultPopupTexts {
				public const string HeaderWonKey = "WorldUI_IronmanResult_Header_Won";
				public const string HeaderLostKey = "WorldUI_IronmanResult_Header_Lost";

				public const string DescWonKey = "WorldUI_IronmanResult_Desc_Won";
				public const string DescLostSufixKey = "WorldUI_IronmanResult_Desc_Lost_Sufix";

				public const string DescLostRunKey = "WorldUI_IronmanResult_Desc_Lost_FailedRun";
				public const string DescLostYearsKey = "WorldUI_IronmanResult_Desc_Lost_Years";
				public const string DescLostSealKey = "WorldUI_IronmanResult_Desc_Lost_Seal";

				public const string StatsGamesWonKey = "WorldUI_CycleEnd_Stats_GamesWon";
				public const string StatsFragmentsKey = "WorldUI_CycleEnd_Stats_TotalSealFragments";
				public const string StatsModifiersKey = "WorldUI_CycleEnd_Stats_NegativeModifiers";

				public const string StatsAverageDifficultyKey = "WorldUI_IronmanResult_Stats_AverageDifficulty";
				public const string StatsAverageYearsKey = "WorldUI_IronmanResult_Stats_AverageYears";
			}

			public static class IronmanUpgradePopupTexts {
				public const string PicksHeader = "WorldUI_IronmanUpgradePopup_PickHeader";
			}

			public static class LowerHUDTexts {
				public const string HarvestingText = "GameUI_LowerHUD_Texts_Harvesting";
				public const string CancelingHarvestText = "GameUI_LowerHUD_Texts_CancelHarvesting";
				public const string DestroyText = "GameUI_LowerHUD_Texts_Destroy_Default";
				public const string DragText = "GameUI_LowerHUD_Texts_Drag";
				public const string RotateText = "GameUI_LowerHUD_Texts_Rotate";
				public const string CancelText = "GameUI_LowerHUD_Texts_Cancel";
			}

			/// <summary>
			/// There are three filter strings, All, Positive and Negative, and two blocked-reason
			/// tooltips. BlockedByModifierKey's value ends in BlockedByOtherModifiers, not
			/// BlockedByModifier.
			/// </summary>
			public static class ModifiersPickPopupTexts {
				public const string AllKey = "WorldUI_ModifierPickPopup_Type_All";
				public const string PositiveKey = "WorldUI_ModifierPickPopup_Type_Positive";
				public const string NegativeKey = "WorldUI_ModifierPickPopup_Type_Negative";

				public const string BlockedByBiomeKey = "WorldUI_ModifierPickPopup_BlockedByBiomeTooltip";
				public const string BlockedByModifierKey = "WorldUI_ModifierPickPopup_BlockedByOtherModifiers";
			}

			public static class NewEventGameTooltip {
				public const string Tooltip_Header = "MenuUI_NewGameEventTooltip_Header";
				public const string Tooltip_LockedText = "MenuUI_NewGameEventTooltip_Locked";
				public const string Tooltip_UnlockedText = "MenuUI_NewGameEventTooltip_Unlocked";
				public const string Tooltip_AlreadyCompletedText = "MenuUI_NewGameEventTooltip_AlreadyCompleted";
			}

			public static class NewGamePopup {
				public const string HeaderText = "MenuUI_NewGameConfirmation_Header";
				public const string DescText = "MenuUI_NewGameConfirmation_Description";
			}

			public static class NewcomersButtonTexts {
				public const string Tooltip_Header = "GameUI_NewcomersPopup_Header";

				public const string Tooltip_Default = "GameUI_NewcomersPopupButton_Tooltip_Desc_Default";
				public const string Tooltip_Soon = "GameUI_NewcomersPopupButton_Tooltip_Desc_Soon";
				public const string Tooltip_Waiting = "GameUI_NewcomersPopupButton_Tooltip_Desc_Waiting";
			}

			/// <summary>
			/// ScreenModePrefix and GraphicsLevelPrefix end with an underscore, so they form a full
			/// string only when a mode or level name is appended. For example, ScreenModePrefix
			/// plus a name X gives MenuUI_Options_Video_ScreenMode_X. Nothing in this class checks
			/// that the joined string exists.
			/// </summary>
			public static class OptionsPopupTexts {
				public const string ScreenModePrefix = "MenuUI_Options_Video_ScreenMode_";
				public const string GraphicsLevelPrefix = "MenuUI_Options_Video_GraphicsLevel_";

				public const string KeyBindingPromptDesc = "MenuUI_KeyBindings_PopupDesc";

				public const string ResetPopupHeader = "MenuUI_Reset_PopupHeader";
				public const string ResetPopupDesc = "MenuUI_Reset_PopupDesc";

				public const string ChangeLanguagePopupHeader = "MenuUI_ChangeLanguage_PopupHeader";
				public const string ChangeLanguagePopupDesc = "MenuUI_ChangeLanguage_PopupDesc";

				public const string ChangeLanguagePopupCommunityHeader = "MenuUI_ChangeLanguage_CommunityTranslations_PopupHeader";
				public const string ChangeLanguagePopupCommunityDesc = "MenuUI_ChangeLanguage_CommunityTranslations_PopupDesc";

				public const string SkipTutorialPopupHeader = "MenuUI_SkipTutorial_PopupHeader";
				public const string SkipTutorialPopupDesc = "MenuUI_SkipTutorial_PopupDesc";

				/// <summary>
				/// There are three VSync strings, and the digit in each value matches the digit in
				/// its field name, 0 to 2. They are separate consts, not an indexed table.
				/// </summary>
				public const string Vsync_0 = "MenuUI_Options_VSync_0";
				public const string Vsync_1 = "MenuUI_Options_VSync_1";
				public const string Vsync_2 = "MenuUI_Options_VSync_2";

				/// <summary>
				/// LMBKey, RMBKey and MMBKey equal MainInputTexts.LMB, RMB and MMB, but these are
				/// const while those are static fields.
				/// </summary>
				public const string LMBKey = "GameUI_Common_HotkeyLMB";
				public const string RMBKey = "GameUI_Common_HotkeyRMB";
				public const string MMBKey = "GameUI_Common_HotkeyMMB";
				public const string MouseBind_Pick_Label = "MenuUI_Options_MouseBinds_Pick_Label";
				public const string MouseBind_CameraDrag_Label = "MenuUI_Options_MouseBinds_CameraDrag_Label";
				public const string MouseBind_CameraRotation_Label = "MenuUI_Options_MouseBinds_CameraRotation_Label";
				public const string MouseBind_Cancel_Label = "MenuUI_Options_MouseBinds_Cancel_Label";

				public const string MouseBind_Pick_TooltipDesc = "MenuUI_Options_MouseBinds_Pick_TooltipDesc";
				public const string MouseBind_Default_TooltipDesc = "MenuUI_Options_MouseBinds_Default_TooltipDesc";

				/// <summary>
				/// There are five CampMode strings, and the digit in each value matches the field
				/// name, 0 through 4.
				/// </summary>
				public const string CampMode_0 = "MenuUI_Options_CampMode_0";
				public const string CampMode_1 = "MenuUI_Options_CampMode_1";
				public const string CampMode_2 = "MenuUI_Options_CampMode_2";
				public const string CampMode_3 = "MenuUI_Options_CampMode_3";
				public const string CampMode_4 = "MenuUI_Options_CampMode_4";

				/// <summary>
				/// These three AutoType values are identical to PaymentsPopupTexts.AutoType_None,
				/// _Instant and _End and carry GameUI_PaymentsPopup_ values inside the options
				/// class. Each is a separate const copy.
				/// </summary>
				public const string AutoType_None = "GameUI_PaymentsPopup_AutoType_None";
				public const string AutoType_Instant = "GameUI_PaymentsPopup_AutoType_Instant";
				public const string AutoType_End = "GameUI_PaymentsPopup_AutoType_End";

				public const string AllowedFuelLabel = "MenuUI_Options_Game_AllowFuelByDefault_Header";
			}

			public static class OrderPickSlotTexts {
				public const string PickKey = "GameUI_Orders_PickButton";
			}

			public static class OrderSlotTexts {
				public const string PickHeaderText = "GameUI_Orders_PickHeader";
				public const string LockedPickHeaderText = "GameUI_Orders_PickHeader_Locked";

				public const string DeliverKey = "GameUI_Orders_Deliver";
				public const string TimeLeftKey = "GameUI_Orders_TimeLeft";
			}

			/// <summary>
			/// Order and Orders differ only by the trailing s. PopupButtonTooltipKey holds the same
			/// string as Orders, GameUI_Orders.
			/// </summary>
			public static class OrdersHUD {
				public const string Order = "GameUI_Order";
				public const string Orders = "GameUI_Orders";
				public const string RewardsKey = "GameUI_Orders_Rewards";
				public const string DoneLabel = "GameUI_Orders_Done";
				public const string PopupButtonTooltipKey = "GameUI_Orders";
			}

			public static class PaymentsPopupTexts {
				public const string AutoType_None = "GameUI_PaymentsPopup_AutoType_None";
				public const string AutoType_Instant = "GameUI_PaymentsPopup_AutoType_Instant";
				public const string AutoType_End = "GameUI_PaymentsPopup_AutoType_End";
			}

			/// <summary>
			/// There are twenty-one worker-activity tooltip strings. Two field names differ from
			/// their values: TooltipMovingBackWithResourceDesc holds a value ending
			/// MovingWithResource_Desc, and TooltipFightingDesc holds one ending FightingCyst_Desc.
			/// </summary>
			public static class ProductionSlotTexts {
				public const string TooltipIdlingDesc = "GameUI_ProductionSlot_Tooltip_Idling_Desc";
				public const string TooltipNeedMovingDesc = "GameUI_ProductionSlot_Tooltip_NeedMoving_Desc";
				public const string TooltipNeedConsumingDesc = "GameUI_ProductionSlot_Tooltip_NeedConsuming_Desc";
				public const string TooltipMovingToProduceDesc = "GameUI_ProductionSlot_Tooltip_MovingToProduce_Desc";
				public const string TooltipProducingDesc = "GameUI_ProductionSlot_Tooltip_Producing_Desc";
				public const string TooltipMovingForIngredientsDesc = "GameUI_ProductionSlot_Tooltip_MovingForIngredients_Desc";
				public const string TooltipMovingWithIngredientsDesc = "GameUI_ProductionSlot_Tooltip_MovingWithIngredients_Desc";
				public const string TooltipMovingToStoreDesc = "GameUI_ProductionSlot_Tooltip_MovingToStore_Desc";
				public const string TooltipStoringDesc = "GameUI_ProductionSlot_Tooltip_Storing_Desc";
				public const string TooltipGatheringDesc = "GameUI_ProductionSlot_Tooltip_Gathering_Desc";
				public const string TooltipMovingToResourceDesc = "GameUI_ProductionSlot_Tooltip_MovingToResource_Desc";
				public const string TooltipMovingBackWithResourceDesc = "GameUI_ProductionSlot_Tooltip_MovingWithResource_Desc";
				public const string TooltipInvestigatingDesc = "GameUI_ProductionSlot_Tooltip_Investigating_Desc";
				public const string TooltipMovingToFieldDesc = "GameUI_ProductionSlot_Tooltip_MovingToField_Desc";
				public const string TooltipPlantingDesc = "GameUI_ProductionSlot_Tooltip_Planting_Desc";
				public const string TooltipHarvestingDesc = "GameUI_ProductionSlot_Tooltip_Harvesting_Desc";
				public const string TooltipPlowingDesc = "GameUI_ProductionSlot_Tooltip_Plowing_Desc";
				public const string TooltipMovingToCystDesc = "GameUI_ProductionSlot_Tooltip_MovingToCyst_Desc";
				public const string TooltipMovingToHydrantDesc = "GameUI_ProductionSlot_Tooltip_MovingToHydrant_Desc";
				public const string TooltipWaitingForCystDesc = "GameUI_ProductionSlot_Tooltip_WaitingForCyst_Desc";
				public const string TooltipFightingDesc = "GameUI_ProductionSlot_Tooltip_FightingCyst_Desc";
            }

			/// <summary>
			/// ResetProgressPopupHeader, RemoveProfilePopupHeader and ResetProgressPopupDesc are
			/// const copies of the same strings in GameMenuPopup. ResetProgressTooltipHeader is the
			/// shorter GameUI_GameMenu_ResetProgress.
			/// </summary>
			public static class ProfilesPopup {
				public const string ResetProgressPopupHeader = "GameUI_GameMenu_ResetProgress_PopupHeader";
				public const string Profile_Default = "MenuUI_ProfilesPopup_Default";
				public const string RemoveProfileTooltip = "MenuUI_ProfilesPopup_RemoveButton_Tooltip";
				public const string RemoveDefaultProfileTooltip = "MenuUI_ProfilesPopup_RemoveButton_DefaultTooltip";
				public const string RemoveProfilePopupHeader = "GameUI_GameMenu_RemoveProfile_PopupHeader";
				public const string ResetProgressPopupDesc = "GameUI_GameMenu_ResetProgress_PopupDesc";
				public const string ResetProgressTooltipHeader = "GameUI_GameMenu_ResetProgress";

				/// <summary>
				/// There are three ironman profile statuses. StatusWon and StatusLost hold values
				/// ending WonOn and LostOn.
				/// </summary>
				public const string StatusInProgress = "MenuUI_ProfilesPopup_Ironman_StatusInProgress";
				public const string StatusWon = "MenuUI_ProfilesPopup_Ironman_WonOn";
				public const string StatusLost = "MenuUI_ProfilesPopup_Ironman_LostOn";

				public const string IronmanClearProfileTooltip = "MenuUI_ProfilesPopup_Ironman_ClearProfileTooltip_Desc";

				/// <summary>
				/// The two clear-profile popup bodies differ only in the trailing EnoughGames or
				/// NotEnoughGames segment.
				/// </summary>
				public const string IronmanClearProfilePopup_EnoughGames = "GameUI_GameMenu_ResetProgress_PopupDesc_Ironman_EnoughGames";
				public const string IronmanClearProfilePopup_NotEnoughGames = "GameUI_GameMenu_ResetProgress_PopupDesc_Ironman_NotEnoughGames";

				public const string IronmanLossesTooltipHeader = "MenuUI_ProfilesPopup_Ironman_LossesTooltip_Header";
				public const string IronmanLossesTooltipDesc = "MenuUI_ProfilesPopup_Ironman_LossesTooltip_Desc";
			}

			/// <summary>
			/// The Leaving, Neutral and Reputation states each get a header and a description.
			/// Tooltip_Desc_Leaving's value ends in LeavingProgress.
			/// </summary>
			public static class RaceResolveBar {
				public const string Tooltip_Header_Leaving = "GameUI_RaceResolveBarTooltip_Header_Leaving";
				public const string Tooltip_Header_Neutral = "GameUI_RaceResolveBarTooltip_Header_Neutral";
				public const string Tooltip_Header_Reputation = "GameUI_RaceResolveBarTooltip_Header_Reputation";

				public const string Tooltip_Desc_Leaving = "GameUI_RaceResolveBarTooltip_Description_LeavingProgress";
				public const string Tooltip_Desc_Neutral = "GameUI_RaceResolveBarTooltip_Description_Neutral";
				public const string Tooltip_Desc_Reputation = "GameUI_RaceResolveBarTooltip_Description_Reputation";
			}

			public static class RaceResolveCounter {
				public const string TooltipDesc = "GameUI_RaceResolveBarTooltip_Resolve";
			}

			public static class RainpunkHUDTexts {
				public const string TankBarTooltipDesc = "GameUI_RainpunkHUD_TankBar_Tooltip_Desc";
			}

			public static class RainpunkPanelTexts {
				public const string UnlockButtonTextKey = "GameUI_RainpunkPanel_UnlockButton";
				public const string BlightBarTooltipHeader = "GameUI_RainpunkPanel_BlightBar_Tooltip_Header";
				public const string BlightBarTooltipDesc = "GameUI_RainpunkPanel_BlightBar_Tooltip_Desc";
				public const string BlightBarTooltipDesc_LowDiff = "GameUI_RainpunkPanel_BlightBar_Tooltip_LowDiff_Desc";
			}

			public static class RecipeLimitPanelTexts {
				public const string LimitLockTooltip = "GameUI_RecipesPopup_Tooltip_LimitCheckbox";
			}

			public static class RecipesPopupTexts {
				public const string CategoryAllKey = "GameUI_RecipesPopup_Categories_All";

				public const string SearchTypeKey_Result = "GameUI_RecipesPopup_SearchType_Result";
				public const string SearchTypeKey_Ingredient = "GameUI_RecipesPopup_SearchType_Ingredient";
				public const string SearchTypeKey_All = "GameUI_RecipesPopup_SearchType_All";

				/// <summary>
				/// This value equals Texts.KeyBindingActionPrefix followed by RecipesPopup, but it
				/// is stored as its own literal. Changing the prefix does not change this const.
				/// </summary>
				public const string PopupButtonTooltipKey = "MenuUI_KeyBindings_Action_RecipesPopup";
			}

			/// <summary>
			/// There are six StartButton captions. Only five of them have a StartButtonTooltip
			/// partner, because StartButton_Default has none. The NoForcedGoods pair takes the
			/// Header and Desc of a GameUI_NoGoodsIconTooltip_Relic_ value rather than a RelicPanel
			/// one.
			/// </summary>
			public static class RelicPanel {
				public const string StartButton_NoWorker = "GameUI_RelicPanel_ButtonText_NoWorker";
				public const string StartButton_NoReward = "GameUI_RelicPanel_ButtonText_NoReward";
				public const string StartButton_Default = "GameUI_RelicPanel_ButtonText_Default";
				public const string StartButton_NoOrder = "GameUI_RelicPanel_ButtonText_NoOrder";
				public const string StartButton_NoGoods = "GameUI_RelicPanel_ButtonText_NoGoods";
				public const string StartButton_NoForcedGoods = "GameUI_NoGoodsIconTooltip_Relic_Header";

				public const string StartButtonTooltip_NoWorker = "GameUI_RelicPanel_ButtonText_Tooltip_NoWorker";
				public const string StartButtonTooltip_NoReward = "GameUI_RelicPanel_ButtonText_Tooltip_NoReward";
				public const string StartButtonTooltip_NoOrder = "GameUI_RelicPanel_ButtonText_Tooltip_NoOrder";
				public const string StartButtonTooltip_NoGoods = "GameUI_RelicPanel_ButtonText_Tooltip_NoGoods";
				public const string StartButtonTooltip_NoForcedGoods = "GameUI_NoGoodsIconTooltip_Relic_Desc";

				public const string Requirements_Time = "GameUI_RelicPanel_Requirements_TimeHeader";

				public const string DecisionTooltipDescKey = "DecisionTag_Generic_Desc";
			}

			public static class ReputationRewardsPopupTexts {
				public const string Desc_DefaultKey = "GameUI_ReputationRewardPopup_Desc";
				public const string Desc_TutorialKey = "GameUI_ReputationRewardPopup_Desc_Tutorial";
            }

			public static class ResourceTooltip {
				public const string ChargesText = "GameUI_ResourceTooltip_Charges";
				public const string BaseChargesText = "GameUI_ResourceTooltip_BaseCharges";
				public const string SourcesText = "GameUI_ResourceTooltip_Sources";
            }

			/// <summary>
			/// RemovalPopupHeaderKey is the shared building-removal header value, the same as in
			/// BuildingRemovalTexts and GameResultPopup. Only the description is specific to
			/// resources.
			/// </summary>
			public static class ResourcesRemovalTexts {
				public const string RemovalPopupHeaderKey = "GameUI_BuildingRemovalPopup_Header";
				public const string RemovalPopupDescKey = "GameUI_ResourcesRemovalPopup_Description";
            }

			public static class RewardPickPopupTexts {
				public const string RerollKey = "GameUI_ReputationRewardPopup_RerollButton";
			}
			
			public static class SaveCorruptionPopupTexts {
				public const string DescKey = "MenuUI_SaveCorruptionPopup_Desc";
				public const string BackupDateKey = "MenuUI_SaveCorruptionPopup_LastBackup";
				public const string NoBackupKey = "MenuUI_SaveCorruptionPopup_NoBackup";
			}

			/// <summary>
			/// There is one header, two panel tooltips and three slot tooltips, Default, TooFew and
			/// TooMany. The Blocked panel tooltip and the TooFew and TooMany slot tooltips are
			/// separate strings.
			/// </summary>
			public static class SealContractsPanelTexts {
				public const string ContractsHeader = "WorldUI_SealContracts_Header";

				public const string ContractsBlockedTooltip = "WorldUI_SealContracts_Tooltip_Blocked_Desc";
				public const string DefaultTooltip = "WorldUI_SealContracts_Tooltip_Desc";

				public const string SlotTooltip_Default = "WorldUI_SealContracts_SlotTooltip_Default";
				public const string SlotTooltipBlocked_TooFew = "WorldUI_SealContracts_SlotTooltip_TooFew";
				public const string SlotTooltipBlocked_TooMany = "WorldUI_SealContracts_SlotTooltip_TooMany";
            }

			public static class SealPanelTexts {
				public const string EffectsPanel_NextKey = "GameUI_SealPanel_EffectsPanel_Header";
				public const string EffectsPanel_CurrentKey = "GameUI_SealPanel_EffectsPanel_Header_Current";
			}

			public static class SeasonConditionalEffectTooltipTexts {
				public const string AffectedText = "WorldUI_SeasonConditionalEffectTooltip_AffectedCounter";

				public const string SeasonText = "WorldUI_SeasonConditionalEffectTooltip_Season";
				public const string HostilityText = "WorldUI_SeasonConditionalEffectTooltip_Hostility";
				public const string RacesText = "WorldUI_SeasonConditionalEffectTooltip_AffectedRaces";
            }

			public static class SeasonalEffectsPickPopupTexts {
				public const string PicksKey = "WorldUI_SeasonalEffectsPickPopup_PickCounter";
            }

			public static class ShrinePanelTexts {
				public const string ChargesLeftKey = "GameUI_ShrinePanel_ChargesLeft";
            }

			/// <summary>
			/// There are five tooltip descriptions under one header. Each description value follows
			/// GameUI_TradeRoutesButton_ except the header, which borrows
			/// GameUI_TraderPanel_TradeRoutesPanel.
			/// </summary>
			public static class TradeRoutesButtonTexts {
				public const string Tooltip_Header = "GameUI_TraderPanel_TradeRoutesPanel";

				public const string Tooltip_Default = "GameUI_TradeRoutesButton_Default_Desc";
				public const string Tooltip_NoTowns = "GameUI_TradeRoutesButton_NoTowns_Desc";
				public const string Tooltip_LockedInMeta = "GameUI_TradeRoutesButton_LockedInMeta_Desc";
				public const string Tooltip_Blocked = "GameUI_TradeRoutesButton_RoutesBlockedTooltip_Desc";
				public const string Tooltip_NoTradingPost = "GameUI_TradeRoutesButton_NoTradingPostTooltip_Desc";
			}

			/// <summary>
			/// NoFuel holds a value ending in NoProvisions, and ReachedLimit one ending in Full.
			/// The three Extend strings cover a header, a description and a Max description.
			/// </summary>
			public static class TradeRoutesPopupTexts {
				public const string ActiveRoutesText = "GameUI_TradeRoutesPopup_ActiveRoutesHeader";
				public const string AcceptButtonTooltip = "GameUI_TradeRoutesPopup_AcceptButtonTooltip_Desc";
				public const string NoGoods = "GameUI_TradeRoutesPopup_AcceptButtonTooltip_NoGoods";
				public const string NoFuel = "GameUI_TradeRoutesPopup_AcceptButtonTooltip_NoProvisions";
				public const string ReachedLimit = "GameUI_TradeRoutesPopup_AcceptButtonTooltip_Full";

				public const string ExtendTooltipHeaderKey = "GameUI_TradeRoutesPopup_ExtendOffers";
				public const string ExtendTooltipDescKey = "GameUI_TradeRoutesPopup_ExtendOffers_Desc";
                public const string ExtendTooltipDescMaxKey = "GameUI_TradeRoutesPopup_ExtendOffers_Max";
            }

			public static class TradeTownSlotTooltipTexts {
				public const string MaxStandingKey = "GameUI_TradeRoutesPopup_TownTooltip_Progress_Max";
				public const string ProgressKey = "GameUI_TradeRoutesPopup_TownTooltip_Progress_Text";
				public const string LevelKey = "GameUI_TradeRoutesPopup_TownTooltip_Level_Text";
			}

			public static class TraderButtonTexts {
				public const string Tooltip_NoTradingPost = "GameUI_TraderButton_NoTradingPostTooltip_Desc";
            }

			public static class TraderIndicatorControllerTexts {
				public const string TraderArrivedText = "GameAlerts_TraderArrived_Alert";
				public const string TraderLeftText = "GameAlerts_TraderLeft_Alert";
			}

			/// <summary>
			/// The ForceButton tooltip has one header and four descriptions: Default, TooLate,
			/// Storm and NotEnoughToPay. The three trader-state strings above it are NoTraderYet,
			/// ScaredTraders and BlockedTraders.
			/// </summary>
			public static class TraderPanelTexts {
				public const string NoTraderYet = "GameUI_TraderPanel_NoTraderYet";
				public const string ScaredTraders = "GameUI_TraderPanel_ScaredTraders";
				public const string BlockedTraders = "GameUI_TraderPanel_BlockedTraders";

				public const string AssaultButton_Default = "GameUI_TraderPanel_AssaultButton_Tooltip";

				public const string TraderHeader = "GameUI_TraderPanel_TraderHeader";

				public const string ForceButtonTooltipHeader = "GameUI_TraderPanel_ForceButton_Tooltip_Header";
				public const string ForceButtonTooltipDesc_Default = "GameUI_TraderPanel_ForceButton_Tooltip_Desc_Default";
				public const string ForceButtonTooltipDesc_TooLate = "GameUI_TraderPanel_ForceButton_Tooltip_Desc_TooLate";
				public const string ForceButtonTooltipDesc_Storm = "GameUI_TraderPanel_ForceButton_Tooltip_Desc_Storm";
                public const string ForceButtonTooltipDesc_NotEnoughToPay = "GameUI_TraderPanel_ForceButton_Tooltip_Desc_NotEnoughToPay";
            }

			public static class TutorialsInfoHUDTexts {
				public const string SlotKey = "GameUI_TopicsHUD_Slot";
			}

			public static class TwitchErrorPopupTexts {
				public const string DescKey = "MenuUI_TwitchErrorPopup_Desc_Generic";
			}

			/// <summary>
			/// Both prefixes end in an underscore. PollModePrefix followed by Tooltip_ yields
			/// exactly PollModeTooltipPrefix, so PollModePrefix plus Tooltip_X and
			/// PollModeTooltipPrefix plus X give the same string. The four Chat strings are
			/// connection statuses.
			/// </summary>
			public static class TwitchOptionsPanelTexts {
				public const string PollModePrefix = "MenuUI_Options_Twitch_PollMode_";
				public const string PollModeTooltipPrefix = "MenuUI_Options_Twitch_PollMode_Tooltip_";

				public const string ChatDisconnected = "MenuUI_Options_Twitch_ChatGame_Status_Disconnected";
				public const string ChatWaiting = "MenuUI_Options_Twitch_ChatGame_Status_Waiting";
				public const string ChatConnecting = "MenuUI_Options_Twitch_ChatGame_Status_Connecting";
				public const string ChatConnected = "MenuUI_Options_Twitch_ChatGame_Status_Connected";
			}

			public static class TwitchPollPanelTexts {
				public const string StatusCreatingKey = "GameUI_TwitchPollPanel_Status_Creating";
				public const string StatusObtainingResultKey = "GameUI_TwitchPollPanel_Status_ObtainingResult";
			}

			public static class UpdatePanelTexts {
				public const string TimeLeftKey = "MenuUI_UpdatePanel_TimeLeft";
				public const string TodayKey = "MenuUI_UpdatePanel_Today";
			}

			public static class UpgradePanelTexts {
				public const string HeaderNextLevelKey = "GameUI_UpgradesPanel_RequirementsHeader_Next";
				public const string HeaderMaxLevelKey = "GameUI_UpgradesPanel_RequirementsHeader_Max";
			}

			/// <summary>
			/// ConfirmationPopupHeaderText reuses MenuUI_SkipTutorial_PopupHeader.
			/// OptionsPopupTexts.SkipTutorialPopupHeader and
			/// WorldTutorialsHUDTexts.DecisionPopupHeader hold that same value, as three
			/// independent consts.
			/// </summary>
			public static class VotingPopup {
				public const string TimeLeft = "MenuUI_VotingPanel_Time";
				public const string TimeLeft_Today = "MenuUI_VotingPanel_Time_Today";
				public const string ButtonText = "MenuUI_VotingPopup_Button";
				public const string ConfirmationPopupHeaderText = "MenuUI_SkipTutorial_PopupHeader";
				public const string ConfirmationPopupDescText = "MenuUI_VotingPopup_Confirm_Desc";
			}

			/// <summary>
			/// LockedSlotKey equals WorldFieldPanelTexts.Difficulty_Locked. Both are
			/// GameUI_OrdersPopup_Locked.
			/// </summary>
			public static class WikiPopupTexts {
				public const string LockedSlotKey = "GameUI_OrdersPopup_Locked";
				public const string LockedByLevelSlotKey = "GameUI_WikiPopup_LockedByLevelSlot";
			}

			public static class WildcardPopupTexts {
				public const string PicksKey = "GameUI_WildcardPopup_Picks";
				public const string AllCategoriesKey = "GameUI_WildcardPopup_All";
            }

			public static class WoodcuttersHUDTexts {
				public const string TooltipDescKey = "GameUI_UnassignWoodcuttersButton_Tooltip";
            }

			public static class WorldCycleEndLevelPanel {
				public const string LevelKey = "WorldUI_CycleEnd_Level";
				public const string GainedExpKey = "WorldUI_CycleEnd_GainedExp";
            }

			public static class WorldCycleEndPopupTexts {
				public const string DescShortKey = "WorldUI_CycleEnd_Description_Short";

				public const string FinishedSealTooltipDescKey = "WorldUI_CycleEnd_ClosedSeal_Tooltip_Desc";
            }

			/// <summary>
			/// There are three counters, two reputation tooltip pairs, a magnitude prefix and three
			/// difficulty strings. MagnitudePrefix holds a WorldUI_FieldTooltip_ value without a
			/// trailing underscore, unlike the prefixes in OptionsPopupTexts.
			/// </summary>
			public static class WorldFieldPanelTexts {
				public const string ExpText = "WorldUI_FieldPanel_ExpCounter";
				public const string BonusExpText = "WorldUI_FieldPanel_BonusExpCounter";
				public const string ResourcesText = "WorldUI_FieldPanel_ResourcesCounter";

				public const string ReputationTooltipHeader = "WorldUI_FieldPanel_ReputationTooltip_Header";
				public const string ReputationTooltipDesc = "WorldUI_FieldPanel_ReputationTooltip_Description";

				public const string ReputationPenaltyTooltipHeader = "WorldUI_FieldPanel_ReputationPenaltyTooltip_Header";
				public const string ReputationPenaltyTooltipDesc = "WorldUI_FieldPanel_ReputationPenaltyTooltip_Description";

				public const string MagnitudePrefix = "WorldUI_FieldTooltip_SeasonalConditions_MagnitudeHeader";

				public const string Difficulty_NoModifiersKey = "WorldUI_FieldPanel_Difficulty_NoModifiers";
				public const string Difficulty_Locked = "GameUI_OrdersPopup_Locked";
				public const string Difficulty_TooFar = "WorldUI_DifficultyPicker_TooFar";
            }

			/// <summary>
			/// SealConsequencesKey takes a WorldUI_FieldPanel_ value, while the other members use
			/// WorldUI_FieldTooltip_.
			/// </summary>
			public static class WorldFieldTooltipTexts {
                public const string SealNameKey = "WorldUI_FieldTooltip_SealName";
                public const string SealDescKey = "WorldUI_FieldTooltip_SealDesc";
                public const string SealDiffKey = "WorldUI_FieldTooltip_Seal_Diff";
                public const string SealRewardsKey = "WorldUI_FieldTooltip_Seal_Rewards";
                public const string SealConsequencesKey = "WorldUI_FieldPanel_ConsequenceDesc";

                public const string DemoLockedKey = "WorldUI_FieldTooltip_DemoLocked";
                public const string CantReachKey = "WorldUI_FieldTooltip_OutOfReach";
                public const string CantAffordSealedKey = "WorldUI_FieldTooltip_CantAffordSealed";

                public const string ModifierRewardsSufix = "WorldUI_FieldTooltip_RewardsSufix";

                public const string HiddenObjectHeaderKey = "WorldUI_FieldTooltip_HiddenObject_Header";
                public const string HiddenObjectDescKey = "WorldUI_FieldTooltip_HiddenObject_Desc";
                public const string EventDescKey = "WorldUI_FieldTooltip_EventsGeneric_Desc";

                public const string MinDifficultyKey = "WorldUI_FieldTooltip_MinDifficulty";
			}

			/// <summary>
			/// DecisionPopupHeader is one of the three consts holding
			/// MenuUI_SkipTutorial_PopupHeader.
			/// </summary>
			public static class WorldTutorialsHUDTexts {
				public const string DecisionPopupHeader = "MenuUI_SkipTutorial_PopupHeader";
				public const string DecisionPopupDesc = "WorldUI_WorldTutorialsHUD_DecisionPopup_Desc";
            }
		}

		/// <summary>
		/// Effects and its nested ReputationPenalty use static fields, not const. Their values are
		/// read at run time and can be reassigned, unlike the const groups in UI.
		/// </summary>
		public static class Effects {
			public static string PerMinute = "Rewards_Common_GoodsPerMinuteCounter";

			public static class ReputationPenalty {
				public static string ReputationReason = "Reward_ReputationPenalty_ReputationLowering_Prompt";
			}
		}

		/// <summary>
		/// Content mixes static Races fields with const groups. Buildings, EffectsTexts and
		/// OrdersLogics are non-static classes, so they can be instantiated, though instances hold
		/// nothing.
		/// </summary>
		public static class Content {
			public static class Races {
				public static string RevealEffectSufixKey = "Race_Shared_RevealEffectSufix";
				public static string NeedsSufixKey = "Race_Shared_NeedsSufix";
			}

			/// <summary>
			/// This Content.Buildings is a different class from Texts.Buildings further down. Code
			/// inside Content that writes Buildings gets this one, and reaching the hearth alert
			/// from here needs Texts.Buildings.
			/// </summary>
			public class Buildings {
				public const string InstitutionsFreeRecipeDescriptionSuffix = "Building_Institutions_FreeRecipeDescriptionSuffix";
				public const string InstitutionsActiveEffectsDescriptionPrefix = "Building_Institutions_ActiveEffectsDescriptionPrefix";

				public const string DecorationsScoreCountKey = "Building_Decorations_ScoreCount";
			}

			public class EffectsTexts {
				public const string MythicEffectSuffixKey = "Effect_AltarSuffix";
			}

			public class OrdersLogics {
				public const string ReputationSource_Orders = "ReputationSource_Orders";
				public const string ReputationSource_Relics = "ReputationSource_Relics";
				public const string ReputationSource_Resolve = "ReputationSource_Resolve";

                public const string SellGoods_SourcesSufix = "Good_Generic_SourcesPrefix";
            }

			/// <summary>
			/// DurationSufix_One differs from DurationSufix only by a trailing _1 segment. The five
			/// NotEnough keys share the CycleEffect_BlockedReason_ prefix and end in Villagers,
			/// Goods, Currency, Fragments and PreparationPoints.
			/// </summary>
			public static class CycleEffects {
				public const string DurationSufix = "CycleEffect_Generic_DurationSufix";
				public const string DurationSufix_One = "CycleEffect_Generic_DurationSufix_1";
				public const string NotEnoughVillagersKey = "CycleEffect_BlockedReason_Villagers";
				public const string NotEnoughGoodKey = "CycleEffect_BlockedReason_Goods";
				public const string NotEnoughCurrencyKey = "CycleEffect_BlockedReason_Currency";
				public const string NotEnoughFragmentsKey = "CycleEffect_BlockedReason_Fragments";
				public const string NotEnoughPreparationPointsKey = "CycleEffect_BlockedReason_PreparationPoints";
			}

			public static class Deposits {
				public const string MinGradeKey = "Deposits_MinGradeRequired";
			}

			/// <summary>
			/// Each resolve text has a plain, a Timed and a TimedSec field. For both the global and
			/// the race text, TimedSec holds the same string as Timed, so the two fields yield
			/// identical values.
			/// </summary>
			public static class ResolveEffects {
				public const string ToGlobalResolveText = "Reward_Generic_GlobalResolveEffect_Description";
				public const string ToGlobalResolve_TimedText = "Reward_Generic_GlobalResolveEffect_Timed_Description";
                public const string ToGlobalResolve_TimedSec_Text = "Reward_Generic_GlobalResolveEffect_Timed_Description";

				public const string ToRaceResolveText = "Reward_Generic_RaceResolveEffect_Description";
				public const string ToRaceResolve_TimedText = "Reward_Generic_RaceResolveEffect_Timed_Description";
				public const string ToRaceResolve_TimedSec_Text = "Reward_Generic_RaceResolveEffect_Timed_Description";
            }

			public static class VillagersPerks {
				public const string ToGrowingResolveEffect = "VillagerPerk_Generic_GrowingResolveEffect_Description";
			}
		}

		/// <summary>
		/// These fields are all const. DeathAlertKey's value begins with a lowercase v, while the
		/// other values here begin with Villagers_.
		/// </summary>
		public static class Villagers {
			public const string DeathAlertKey = "villagers_DeathAlert";

			public const string LeavingAlertKey = "Villagers_LeavingAlert";
			public const string LeavingDescriptionKey = "Villagers_LossDescription";

			public const string LeaveReason_LowResolve = "Villagers_LeaveReason_LowResolve";
			public const string DeathReason_Hunger = "Villagers_DeathReason_Hunger";

			public const string SavedAlertHeaderKey = "Villagers_SavedAlert_Header";
			public const string SavedAlertDescKey = "Villagers_SavedAlert_Description";

			/// <summary>
			/// Thoughts is a non-static nested class with const members. It has one Default entry,
			/// three homeless entries matching Texts.Drizzle, Clearance and Storm, and then food,
			/// leaving, resolve and unfair-treatment entries.
			/// </summary>
			public class Thoughts {
				public const string Default = "Villagers_Thoughts_Default";
				public const string Homless_Drizzle = "Villagers_Thoughts_Homless_Drizzle";
				public const string Homless_Clearance = "Villagers_Thoughts_Homless_Clearance";
				public const string Homless_Storm = "Villagers_Thoughts_Homless_Storm";

				public const string Hungry = "Villagers_Thoughts_Hungry";
				public const string LowFood = "Villagers_Thoughts_LowFood";
				public const string Leaving = "Villagers_Thoughts_Leaving";
				
				public const string HighResolve = "Villagers_Thoughts_HighResolve";
				public const string LowResolve = "Villagers_Thoughts_LowResolve";

				public const string UnfairTreatment_Beneficent = "Villagers_Thoughts_UnfairTreatment_Beneficent";
				public const string UnfairTreatment_Victim = "Villagers_Thoughts_UnfairTreatment_Victim";
			}
		}

		/// <summary>
		/// Texts.Buildings holds only Hearth, whose one alert comes from the GameAlerts_ range. It
		/// is unrelated to Content.Buildings despite the shared name.
		/// </summary>
		public static class Buildings {
			public static class Hearth {
				public const string FireDownAlert = "GameAlerts_HearthDown_Alert";
			}
		}

		/// <summary>
		/// There are three feedback types declared in the order Bug, Other, Suggestion. They are
		/// const fields, so that order carries no value code can read.
		/// </summary>
		public static class DropdownTexts {
			public const string FeedbackType_Bug = "GameUI_FeedbackPopup_Bug";
			public const string FeedbackType_Other = "GameUI_FeedbackPopup_Other";
			public const string FeedbackType_Suggestion = "GameUI_FeedbackPopup_Suggestion";
		}
	}
}
