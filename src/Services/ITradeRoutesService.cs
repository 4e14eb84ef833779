/*
 * Trade-routes contract over town, offer and route states. UniRx subjects announce offers that
 * were extended or accepted, routes that were collected and standing level-ups. Query methods
 * return the full good, price, fuel and travel time of an offer, and counters report route totals
 * and limits.
 */
using Rendania.Model;
using Rendania.Model.State;
using UniRx;

namespace Rendania.Services {
  public interface ITradeRoutesService : IGameService {
    Subject<TradeTownState> OnOfferExtended { get; }
    Subject<TownOfferState> OnOfferAccepted { get; }
    Subject<RouteState> OnRouteCollected { get; }
    Subject<TradeTownState> OnStandingLeveledUp { get; }

    /// <summary>
    /// Each Can* or HaveEnough* query returns a bool for the same state type that its matching
    /// action takes: CanCollect with Collect, CanAccept with AcceptOffer, and CanExtendOffer with
    /// ExtendOffer.
    /// </summary>
    bool CanCollect(RouteState state);
    void Collect(RouteState state);
    void AcceptOffer(TownOfferState state);
    bool CanAccept(TownOfferState state);
    bool CanAcceptAnyAmount(TownOfferState state);
    Good GetOfferExtendingPrice(TradeTownState state);
    bool ReachedMaxOffers(TradeTownState state);
    bool CanExtendOffer(TradeTownState state);
    void ExtendOffer(TradeTownState state);
    void ExtendOfferExtra(TradeTownState state);
    string GetStandingLabelFor(TradeTownState state);
    Good GetFullGood(TownOfferState state);
    Good GetFullPrice(TownOfferState state);
    Good GetFullFuel(TownOfferState state);
    float GetFullTravelTime(TownOfferState state);
    bool HaveEnoughGoodsFor(TownOfferState state);
    bool HaveEnoughFuelFor(TownOfferState state);
    
    bool HasReachedLimit();
    int CountRoutesToCollect();
    int CountMaxRoutesToStart();
    int CountUnseenCompletedTradeRoutes();
    int CountActiveRoutes();
    bool IsTradeRoutesContentFitting();
  }
}
