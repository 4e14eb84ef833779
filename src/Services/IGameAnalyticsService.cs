/*
 * Groups analytics under five read-only properties, for game result, game start, buildings,
 * cornerstones and orders, each exposed as its own analytics object.
 */
using Rendania.Services.Analytics;

namespace Rendania.Services
{
    public interface IGameAnalyticsService : IService
    {
        GameResultAnalytics GameResult { get; }
        GameStartAnalytics GameStart { get; }
        BuildingsAnalytics Buildings { get; }
        CornerstonesAnalytics Cornerstones { get; }
        OrdersAnalytics Orders { get; }
    }
}
