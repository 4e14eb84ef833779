/*
 * Query contract for tracked good amounts: trend arrays and current amounts per good or per
 * category, averages over a given period length, and the same figures for the overall tracked
 * total.
 */
namespace Rendania.Services {
    public interface ITrendsService : IService {
        int[] GetGoodTrend(string goodName);
        int[] GetGoodsCategoryTrend(string categoryName);
        int GetGoodAmount(string goodName);
        int GetCategoryAmount(string categoryName);
        int GetGoodAverageAmount(string name, float periodAverageTime);
        int GetCategoryAverageAmount(string name, float periodAverageTime);
        int GetTrackedAmount();
        int GetTrackedAverageAmount(float periodAverageTime);
    }
}
