/*
 * Trader contract. Observable streams report trader arrivals, departures, assaults, extra traders,
 * and goods and merchandise bought or sold. Methods look up the current or next main trader and
 * visits, value offers and goods in trade currency, and complete trades either as an exchange of
 * two offers or for a single effect. Debug and force methods bring a trader in or send it away,
 * and queries say whether a forced arrival is allowed, affordable or blocked by an approaching
 * storm.
 */
using System;
using System.Collections.Generic;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Model.Trade;
using UniRx;

namespace Rendania.Services {
  public interface ITradeService : IGameService {
    /// <summary>
    /// The streams are typed as IObservable, which has no OnNext, so subscribers can listen but
    /// cannot push values through this interface.
    /// </summary>
    IObservable<TraderVisitState> OnTraderArrived { get; }
    IObservable<TraderVisitState> OnTraderDepartured { get; }
    IObservable<TraderModel> OnTraderAssaulted { get; }
    IObservable<TraderVisitState> OnExtraTraderAdded { get; }
    IObservable<TraderVisitState> OnExtraTraderRemoved { get; }
    IObservable<float> OnWaresSold { get; }
    IObservable<float> OnWaresBought { get; }
    IObservable<Good> OnGoodSold { get; }
    IObservable<EffectModel> OnMerchandiseBought { get; }

    TraderVisitState GetCurrentMainVisit();
    TraderModel GetCurrentMainTrader();
    TraderModel GetNextMainTrader();
    TraderModel GetTrader(TraderVisitState visit);
    TraderVisitState FindVisitBySource(int sourceId);
    bool IsMainTraderInTheVillage();
    List<Good> GetVillageOffer(TraderVisitState visit);
    float GetTradeRatio(TradingOffer villagerOffer, TradingOffer traderOffer);
    void CompleteTrade(TraderVisitState visit, TradingOffer villagerOffer, TradingOffer traderOffer);
    void ValidateVillageOffer(TradingOffer offer);
    void DebugTraderArrival();
    void DebugTraderArrival(TraderModel trader);
    void ForceTraderDeparture();
    /// <summary>
    /// The value overloads accept an offer, an effect, a good model, or a name with an amount; the
    /// Buy variants take the same inputs for the buying side.
    /// </summary>
    float GetValueInCurrency(TradingOffer offer);
    float GetBuyValueInCurrency(TradingOffer offer);
    float GetValueInCurrency(EffectModel effect);
    float GetValueInCurrency(GoodModel good);
    float GetBuyValueInCurrency(GoodModel good);
    float GetValueInCurrency(string name, int amount);
    float GetBuyValueInCurrency(string name, int amount);
    float GetTradeCurrencyValue();
    int GetAutoTradeAmount(string name, TradingOffer village, TradingOffer trader);
    int GetAutoTradeAmountForTrader(string name, TradingOffer village, TradingOffer trader);
    void CompleteTrade(TraderVisitState visit, EffectModel effect);
    void TradeRouteCompleted(Good goodSold, Good goodBought);
    TraderAssaultResult AssaultTrader(TraderVisitState visit);
    void ForceArrival();
    bool CanForceArrival();
    float GetForceArrivalPrice();
    bool IsStormTooCloseToForce();
    bool CanPayForceArrivalPrice();
    bool IsTradingBlocked();
    float GetTimeLeftTo(TraderVisitState visit);
    float GetStayingTimeLeft(TraderVisitState visit);
    /// <summary>
    /// An extra visit is added with a trader and a building id, and it is removed by that building
    /// id alone.
    /// </summary>
    void AddExtraVisit(TraderModel trader, int buildingId);
    void RemoveExtraVisit(int buildingId);
  }
}
