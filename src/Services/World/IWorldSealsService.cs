using System.Collections.Generic;
using Rendania.Model;

namespace Rendania.Services.World
{
    /// <summary>
    /// Seal progress of the current cycle and the rewards paid when it ends.
    /// </summary>
    public interface IWorldSealsService : IService
    {
        WorldSealModel GetSealFinishedThisCycle();
        WorldSealModel GetHighestWonSeal();
        bool WasAnySealEverCompleted();
        List<MetaCurrency> GetCycleRewardsForSeal();
        List<MetaCurrency> GetCycleRewardsForFragments();
        bool CanAffordSeal(WorldSealModel seal);
    }
}
