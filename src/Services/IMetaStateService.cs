/*
 * Gives one place to reach the meta state: the root MetaState and a typed property for each state
 * section, from account and content through to ironman. SaveState saves it. The other methods
 * rebuild embark bonuses, reroll game conditions, reset progress and check for finished tutorial
 * games.
 */
using Rendania.Model;
using Rendania.Model.Meta;
using Rendania.Model.State;
using Rendania.WorldMap;

namespace Rendania.Services
{
    public interface IMetaStateService : IMetaService, IService
    {
        /// <summary>
        /// State is the root object, and each later property hands out one section directly with
        /// its own type.
        /// </summary>
        MetaState State { get; }
        AccountState Account { get; }
        ContentState Content { get; }
        LevelState Level { get; }
        MetaPerksState Perks { get; }
        MetaStats Stats { get; }
        MarketingState Marketing { get; }
        MetaConditionsState GameConditions { get; }
        EmbarkBonusesState EmbarkBonuses { get; }
        MetaAnalyticsState Analytics { get; }
        MetaGameplayState Gameplay { get; }
        CapitalState Capital { get; }
        MetaEconomyState Economy { get; }
        MetaRewardsState Rewards { get; }
        TutorialState Tutorial { get; }
        MetaGoalsState Goals { get; }
        SavesSupportState SavesSupport { get; }
        GamesHistoryState GamesHistory { get; }
        NarrationState Narration { get; }
        IronmanState Ironman { get; }

        void SaveState();
        void RebuildEmbarkBonuses();
        void RandomizeGameConditions();
        void ResetProgress();
        bool HaveFinishedTutorialGames();
    }
}
