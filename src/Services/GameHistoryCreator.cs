/*
 * Builds a summary record of the finished game and stores it in the meta state's games history,
 * newest first and capped at the configured maximum. The record draws on many services: the town
 * name from the world map field, revealed races with their villager counts, and picked
 * cornerstones. It also includes non-essential building names, recorded modifiers, sorted seasonal
 * effects and end-of-game stats. SaveHistory makes room before inserting, so a full list keeps the
 * same length.
 */
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using System.Collections.Generic;
using System.Linq;

namespace Rendania.Services
{
    public class GameHistoryCreator : Serviceable
    {
        #region Fields

        private ConditionsState Conditions => StateService.Conditions;
        private GamesHistoryState History => MetaStateService.GamesHistory;
        private GamesHistoryConfig Config => Settings.gamesHistoryConfig;

        #endregion

        public void SaveHistory(bool hasWon)
        {
            EnsureSpace();
            AddNewRecord(hasWon);
        }

        private void EnsureSpace()
        {
            // Removes only one record, the oldest at the end; e.g. with maxRecords 10 and 10
            // records, one goes and the insert brings the count back to 10. A list already above
            // the cap stays above it by the same amount.
            if (History.records.Count >= Config.maxRecords)
            {
                History.records.RemoveAt(History.records.Count - 1);
            }
        }

        private void AddNewRecord(bool hasWon)
        {
            // Index 0 always holds the newest record.
            History.records.Insert(0, CreateNewRecord(hasWon));
        }

        private GameHistoryState CreateNewRecord(bool hasWon)
        {
            // years is this game's calendar year, while level and upgrades capture meta
            // progression at the moment of saving.
            return new GameHistoryState
            {
                endTimestamp = TimeService.Time,
                hasStaticName = HasStaticName(),
                name = GetTownName(),
                hasWon = hasWon,
                biome = Biome.Name,
                gameTypeKey = GetGameTypeKey(),
                difficulty = BiomeService.Difficulty.Name,
                level = MetaStateService.Level.level,
                upgrades = MetaStateService.Capital.unlockedUpgrades.Count,
                years = CalendarService.Year,
                gameTime = GameTime,
                races = GetRaces(),
                cornerstones = GetCornerstones(),
                buildings = GetBlueprints(),
                modifiers = GetModifiers(),
                seasonalEffects = GetSeasonalEffects(),
                tradeValueInAmbers = StateService.Stats.tradeValueInAmbers,
                buildingsMovedAmount = StateService.Stats.buildingsMovedAmount,
                hearthCorruptedAmount = StateService.Stats.hearthCorruptedAmount,
                institutionsBuildAmount = StateService.Stats.institutionsBuildAmount,
                maxHubLevel = StateService.Stats.maxHubLevel
            };
        }

        private string GetTownName()
        {
            if (IsNotRegularGame())
            {
                return WorldStateService.GetRandomTownName();
            }

            return WorldStateService.GetField(Conditions.worldMapField).name;
        }

        private bool HasStaticName()
        {
            // A name counts as static for non-regular games, for fields flagged as static, or in
            // any tutorial biome.
            return IsNotRegularGame()
                   || WorldStateService.GetField(Conditions.worldMapField).hasStaticName
                   || TutorialService.IsAnyTutorial(Biome);
        }

        private bool IsNotRegularGame()
        {
            return ConditionsService.IsNotRegularGame();
        }

        private Dictionary<string, int> GetRaces()
        {
            // Only revealed races appear, each keyed by name with its current villager count; a
            // repeated race name would make ToDictionary throw.
            return RacesService.ReaveledRaces.ToDictionary(r => r.Name,
                r => VillagersService.GetRaceAmount(r.Name));
        }

        private List<string> GetCornerstones()
        {
            // Regular picks come before altar picks, and duplicates are kept.
            return StateService.Stats.cornerstonesPicked.Concat(StateService.Stats.altarCornerstonesPicked).ToList();
        }

        private List<string> GetBlueprints()
        {
            // Names of every building in the game content except those the content service treats
            // as essential.
            return GameContentService.Buildings.Value
                                     .WhereNot(GameContentService.IsEssential)
                                     .Select(b => b.Name)
                                     .ToList();
        }

        private List<string> GetModifiers()
        {
            return Conditions.effectsToRecord;
        }

        private List<string> GetSeasonalEffects()
        {
            // Simple and conditional effects are merged and resolved to settings models. They are
            // then sorted by season order and, within a season, by hostility level before being
            // reduced to names.
            return HostilityService.AllSimpleEffects.SelectNames()
                                  .Concat(HostilityService.AllConditionalEffects.SelectNames())
                                  .Select(Settings.GetSeasonalEffect)
                                  .OrderBy(s => (int)s.Season)
                                  .ThenBy(s => s.HostilityLevel)
                                  .Select(m => m.Name)
                                  .ToList();
        }

        private string GetGameTypeKey()
        {
            // Checks run in priority order: a tutorial outranks a custom game, which outranks a
            // daily challenge; anything else gets the regular-game key.
            if (TutorialService.IsAnyTutorial(Biome))
            {
                return "MenuUI_Options_Gameplay_TutorialHeader";
            }

            if (Conditions.isCustomGame)
            {
                return "WorldUI_CustomGame_Header";
            }

            if (Conditions.isDailyChallange)
            {
                return "WorldUI_DailyChallenge_Header";
            }

            return "MenuUI_GamesHistory_RegularGame";
        }
    }
}
