/*
 * Exposes the cycle analytics and world-event analytics objects.
 */
using Rendania.Services.World.Analytics;

namespace Rendania.Services.World {
  public interface IWorldAnalyticsService : IService {
    CycleAnalytics Cycle { get; }
    WorldEventsAnalytics WorldEvents { get; }
  }
}
