/*
 * Tracks whether the daily challenge was finished today for a difficulty and scales its rewards,
 * giving nothing for a repeat. A difficulty's entry in the finished list counts only when the last
 * finished daily falls on today's UTC date or later, so names left over from earlier days are
 * ignored.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.State;

namespace Rendania.Services
{
    public class DailyService : MetaService, IDailyService
    {
        public bool IsCompletedToday(DifficultyModel difficulty)
        {
            return AnyDifficultyCompletedToday() && CompletedToday(difficulty);
        }

        private bool CompletedToday(DifficultyModel difficulty)
        {
            return MetaStateService.Gameplay.finishedDailyDifficulties.Contains(difficulty.Name);
        }

        public bool AnyDifficultyCompletedToday()
        {
            return
                TimeService.UtcNow.Date <=
                TimeService.MsToDateTime(MetaStateService.Gameplay.lastFinishedDaily).Date;
        }

        public List<MetaCurrency> GetRewardsFor(DifficultyModel difficulty, List<MetaCurrency> baseRewards)
        {
            if (IsCompletedToday(difficulty))
                return new List<MetaCurrency>();

            // Each base reward is multiplied by the difficulty's multiplier and then passed
            // through the meta perk currency bonus.
            return baseRewards
                .Select(mc => MetaPerksService.GetMetaCurrencyGain(mc * difficulty.rewardsMultiplier))
                .ToList();
        }
    }
}
