/*
 * An IMetaService that checks daily completion per difficulty and derives reward lists from base
 * rewards.
 */
using System.Collections.Generic;
using Rendania.Model;

namespace Rendania.Services
{
  public interface IDailyService : IMetaService
  {
    bool AnyDifficultyCompletedToday();
    bool IsCompletedToday(DifficultyModel difficulty);
    List<MetaCurrency> GetRewardsFor(DifficultyModel difficulty, List<MetaCurrency> baseRewards);
  }
}
