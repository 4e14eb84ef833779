/*
 * An IMetaService exposing an analytics sender, funnel, voting and meta economy trackers, plus
 * ForceFlush.
 */
using Rendania.Services.Analytics;

namespace Rendania.Services
{
  public interface IAnalyticsService : IMetaService
  {
    IAnalyticsSender Sender { get; }
    FunnelAnalytics Funnel { get; }
    VotingAnalytics Voting { get; }
    MetaEconomyAnalytics MetaEconomy { get; }

    void ForceFlush();
  }
}
