/*
 * Computes the meta experience earned by the game just ended. It adds reputation-based experience
 * for a win or a loss to the stored amount of the meta config's experience good. Custom games earn
 * nothing.
 */
using UnityEngine;
using Rendania.Services;
using Rendania.Model;

namespace Rendania.View.HUD.Result
{
    public class GameExpCalculator : Serviceable
    {
        public int CalculateFullExp()
        {
            if (ConditionsService.IsCustomGame()) return 0;
            return CalculateReputationExp() + CalculateExtraExp();
        }

        int CalculateReputationExp()
        {
            return StateService.GameObjectives.hasWon
                ? CalculateWinExp()
                : CalculateLossExp();
        }

        int CalculateExtraExp()
        {
            return CalculateGoodsExp();
        }

        int CalculateGoodsExp()
        {
            return StorageService.GetStorage().GetAmount(IronmanService.MetaConfig.expGood.Name);
        }

        int CalculateWinExp()
        {
            // Example: reputation 12.7 floors to 12; with a ratio of 10 and a difficulty
            // multiplier of 1.5, this gives 180.
            return Mathf.RoundToInt(
                GetBasePoints() * Biome.reputationToExpWinRatio * BiomeService.Difficulty.expMultiplier);
        }

        int CalculateLossExp()
        {
            return GetBasePoints() == 0
                ? CalculateExpForNoPointsLoss()
                : Mathf.RoundToInt(GetBasePoints() * Biome.reputationToExpLooseRatio);
        }

        int CalculateExpForNoPointsLoss()
        {
            // A loss with no reputation gives nothing in spring of year 1, and the biome's fixed
            // amount otherwise.
            return CalendarService.Year == 1 && CalendarService.Season == Season.Spring
                ? 0
                : Biome.expForLooseWithoutPoints;
        }

        int GetBasePoints()
        {
            return Mathf.FloorToInt(StateService.GameObjectives.reputation);
        }
    }
}
