/*
 * Runs the village's trade with visiting traders: it picks the next trader, moves it along its
 * journey, handles arrival and departure, prices goods and merchandise, and completes trades. Two
 * timers drive it. A fixed interval calls SlowUpdate, which plans the next visit, lets the trader
 * arrive and sends it away. A per-frame update advances travelProgress. All persistent data lives
 * in TradeState: the main visit, the last trader, the last departure, assaulted traders,
 * force-arrival usages and extra visits. Outcomes go out through Rx subjects. Extra visits, keyed
 * by building id, sit in their own list, and the slow update never drives them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Effects;
using Rendania.Model.State;
using Rendania.Model.Trade;
using Rendania.Services;
using Rendania.Services.Trade;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services {
  public class TradeService : GameService, ITradeService {

    /// <summary>
    /// Each observable exposes a private Subject, so only this service can push events; subscribers
    /// see only events raised after they subscribe.
    /// </summary>
    public IObservable<TraderVisitState> OnTraderArrived => traderArrivedSubject;

    public IObservable<TraderVisitState> OnTraderDepartured => traderDeparturedSubject;

    /// <summary>
    /// Assault events come from the assault manager's own subject rather than one held here.
    /// </summary>
    public IObservable<TraderModel> OnTraderAssaulted => assaultManager.traderAssaultedSubject;

    public IObservable<TraderVisitState> OnExtraTraderAdded => extraTraderAddedSubject;

    public IObservable<TraderVisitState> OnExtraTraderRemoved => extraTraderRemovedSubject;

    public IObservable<float> OnWaresSold => waresSoldSubject;

    public IObservable<float> OnWaresBought => waresBoughtSubject;

    public IObservable<Good> OnGoodSold => goodSoldSubject;

    public IObservable<EffectModel> OnMerchandiseBought => merchandiseBoughtSubject;

    /// <summary>
    /// Read from StateService on every access, so it always points at whichever TradeState object
    /// is current.
    /// </summary>
    TradeState State => Serviceable.StateService.Trade;

    TradeConfig Config => Serviceable.Biome.trade;

    Storage Storage => Serviceable.StorageService.GetStorage();

    readonly Subject<TraderVisitState> traderArrivedSubject = new();
    readonly Subject<TraderVisitState> traderDeparturedSubject = new();
    readonly Subject<TraderVisitState> extraTraderAddedSubject = new();
    readonly Subject<TraderVisitState> extraTraderRemovedSubject = new();
    readonly Subject<float> waresSoldSubject = new();
    readonly Subject<float> waresBoughtSubject = new();
    readonly Subject<Good> goodSoldSubject = new();
    readonly Subject<EffectModel> merchandiseBoughtSubject = new();

    /// <summary>
    /// Owns the assault logic that AssaultTrader delegates to.
    /// </summary>
    readonly TraderAssaultManager assaultManager = new();
    readonly TradeCalculator calculator = new TradeCalculator();

    /// <summary>
    /// Period passed to RXService.Interval for SlowUpdate; travel progress is updated every frame
    /// instead.
    /// </summary>
    const float slowUpdateInterval = .1f;

    protected override IService[] GetDependencies()
      => new IService[] {
        Serviceable.MapGenerationService,
        Serviceable.StateService,
        Serviceable.EffectsService,
      };

    /// <summary>
    /// Timers and event hooks are wired before the base loading completes.
    /// </summary>
    protected override UniTask OnLoading() {
      SetUpSlowUpdate();
      PrepareForEvents();
      return base.OnLoading();
    }

    /// <summary>
    /// Both subscriptions are tied to destroyDisposables, so they end together with the service.
    /// </summary>
    void SetUpSlowUpdate() {
      Serviceable.RXService
          .Interval(slowUpdateInterval)
          .Subscribe(_ => SlowUpdate())
          .AddTo(destroyDisposables);
      Serviceable.RXService
          .EveryUpdate()
          .Subscribe(_ => UpdateTravelProgress())
          .AddTo(destroyDisposables);
    }

    void PrepareForEvents() {
      // A blocked trade sends the main trader away, but only while it is actually in the village,
      // because ForceTraderDeparture asserts that.
      Serviceable.GameBlackboardService.OnTraderBlocked
          .Where(_ => IsMainTraderInTheVillage())
          .Subscribe(_ => ForceTraderDeparture())
          .AddTo(destroyDisposables);
      // Leave clears State.visit and then fires this subject, so SlowUpdate plans the next visit
      // straight away instead of waiting for the next tick.
      traderDeparturedSubject
          .Subscribe(_ => SlowUpdate())
          .AddTo(destroyDisposables);
    }

    #region Slow Update
    /// <summary>
    /// Order matters: a visit must be planned before arrival can be checked, and leaving is checked
    /// against the state after a possible arrival.
    /// </summary>
    void SlowUpdate() {
      UpdateNextVisit();
      CheckForArriving();
      CheckForLeaving();
    }

    /// <summary>
    /// Only one main visit exists at a time. A new one is planned only after Leave clears the old
    /// one, and the visit exists while the trader is still travelling.
    /// </summary>
    void UpdateNextVisit() {
      if (State.visit != null)
        return;
      var trader = FindNextPossibleTrader(GetRangeForCurrentScore());
      if (trader == null)
        return;
      State.visit = CreateVisit(trader);
    }

    /// <summary>
    /// Assaulted and locked traders are excluded. A lone candidate is returned even if it was the
    /// last trader; otherwise IsNotLast is handed to the weighted draw as its filter.
    /// </summary>
    TraderModel FindNextPossibleTrader(TradersRange range) {
      if (range == null)
        return null;
      var weights = range.weights
          .Where(chance => IsAlive(chance.Value) && IsUnlocked(chance.Value))
          .ToArray();
      if (weights.Length == 1)
        return weights.First().Value;
      return weights.GetWeightedRandomOrDefault(IsNotLast);
    }

    bool IsNotLast(TraderModel trader)
      => trader.Name != State.lastTrader;

    bool IsAlive(TraderModel trader)
      => !State.assaultedTraders.Contains(trader.Name);

    bool IsUnlocked(TraderModel trader)
      => Serviceable.MetaStateService.Content.traders.Contains(trader.Name);

    /// <summary>
    /// Scans from the end and returns the first range whose minCityScore the score reaches.
    /// Example: minimums 0, 50 and 120 with a score of 80 skip index 2 and return index 1. Returns
    /// null when the score is below every minimum.
    /// </summary>
    TradersRange GetRangeForCurrentScore() {
      for (var i = Config.ranges.Length - 1; i >= 0; i--)
        if (GetScore() >= Config.ranges[i].minCityScore)
          return Config.ranges[i];
      return null;
    }

    /// <summary>
    /// A sourceId of 0 marks the main visit; any other value, a building id, makes it an extra
    /// visit. travelProgress keeps its default, so the journey starts from zero.
    /// </summary>
    TraderVisitState CreateVisit(TraderModel trader, int sourceId = 0)
      => new() {
        trader = trader.Name,
        effects = GetRandomEffects(trader),
        goods = GetOfferedGoods(trader),
        travelStartTime = Serviceable.GameTime,
        travelRawDuration = trader.arrivalTime,
        sourceId = sourceId,
        isExtra = sourceId != 0,
      };

    /// <summary>
    /// Draws as many merchandise effects as EffectsService allows, keeping only drawable ones, and
    /// sorts them by price. Each starts as false (not bought) and is set true when bought. Effect
    /// names must be distinct or ToDictionary throws.
    /// </summary>
    Dictionary<string, bool> GetRandomEffects(TraderModel trader)
      => trader.merchandise
          .GetWeightedList(Serviceable.EffectsService.GetTraderMerchsAmount(trader), IsUnlocked)
          .OrderBy(GetValueInCurrency)
          .ToDictionary(r => r.Name, _ => false);

    bool IsUnlocked(EffectModel effect)
      => effect.CanBeDrawn();

    /// <summary>
    /// Guaranteed goods come first. Weighted picks then fill up to the smaller of a random
    /// goodsAmount and the offered pool size. Example: 2 guaranteed, a roll of 5 and a pool of 4
    /// give 4 − 2 = 2 extra picks. A negative count adds nothing.
    /// </summary>
    Good[] GetOfferedGoods(TraderModel trader) {
      var goods = trader.guaranteedOfferedGoods.ToGoodsList();
      var offeredAmount = Mathf.Min(trader.goodsAmount.Random(), trader.offeredGoods.Length) - goods.Count;
      for (var i = 0; i < offeredAmount; i++)
        goods.Add(trader.offeredGoods.GetWeightedRandom(goods));
      return goods.ToArray();
    }

    /// <summary>
    /// Arrival needs no trader already present and trade not blocked by effects.
    /// </summary>
    void CheckForArriving() {
      if (IsMainTraderInTheVillage())
        return;
      if (IsTradingBlocked())
        return;
      if (ShouldArrive())
        Arrive(GetNextMainTrader());
    }

    /// <summary>
    /// Each frame adds deltaTime / travelRawDuration, scaled by the interval rate, then clamps to
    /// [0, 1]. Example: duration 100 and rate 1.5 fill the bar in about 66.7 seconds. At 1 it stops
    /// and waits for CheckForArriving.
    /// </summary>
    void UpdateTravelProgress() {
      if (State.visit == null || State.visit.travelProgress >= 1f)
        return;
      var baseRate = 1f / State.visit.travelRawDuration;
      State.visit.travelProgress += Time.deltaTime * baseRate * Serviceable.EffectsService.GetTraderIntervalRate();
      State.visit.travelProgress = Mathf.Clamp01(State.visit.travelProgress);
    }

    bool ShouldArrive()
      => IsTimeForVisit(State.visit);

    /// <summary>
    /// A fully travelled trader keeps waiting at progress 1 while there is no trading post or the
    /// season is Storm.
    /// </summary>
    bool IsTimeForVisit(TraderVisitState visit)
      => visit != null
      && Serviceable.BuildingsService.TradingPosts.Count > 0
      && visit.travelProgress >= 1f
      && Serviceable.CalendarService.Season != global::Rendania.Model.Season.Storm;

    /// <summary>
    /// Merchandise is rolled again here, replacing the roll made when the visit was planned.
    /// Setting arrivalTime after lastDeparture is what makes IsMainTraderInTheVillage true, and
    /// lastTrader feeds IsNotLast for the next draw.
    /// </summary>
    void Arrive(TraderModel trader) {
      Log.Info("[Trade] Arrive " + trader.Name);
      State.visit.effects = GetRandomEffects(trader);
      State.visit.arrivalTime = Serviceable.GameTime;
      State.lastTrader = trader.Name;
      PayForceArrivalPrice();
      traderArrivedSubject.OnNext(State.visit);
    }

    void CheckForLeaving() {
      if (!IsMainTraderInTheVillage())
        return;
      if (ShouldLeave(GetCurrentMainVisit()))
        Leave();
    }

    /// <summary>
    /// The trader stays while elapsed time is at most stayingTime and leaves on the first check
    /// after it passes.
    /// </summary>
    bool ShouldLeave(TraderVisitState visit)
      => GetCurrentStayingTime(visit) > (GetTrader(visit).stayingTime);

    /// <summary>
    /// The visit is captured before State.visit is cleared so subscribers still receive it;
    /// lastDeparture is set first because SlowUpdate runs inside OnNext.
    /// </summary>
    void Leave() {
      var visit = GetCurrentMainVisit();
      State.lastDeparture = Serviceable.GameTime;
      State.visit = null;
      traderDeparturedSubject.OnNext(visit);
    }
    #endregion

    #region Trade
    public float GetTradeRatio(TradingOffer villageOffer, TradingOffer traderOffer)
      => calculator.GetTradeRatio(villageOffer, traderOffer);

    /// <summary>
    /// Needs a trader offer worth more than zero and a non-negative ratio from the calculator.
    /// </summary>
    public bool CanCompleteTrade(TradingOffer villageOffer, TradingOffer traderOffer)
      => GetValueInCurrency(traderOffer) > 0 && GetTradeRatio(villageOffer, traderOffer) >= 0;

    /// <summary>
    /// Checked only when assertions are on. Goods move out of and into storage first, then the
    /// visit's stock is reduced, and stats and events follow.
    /// </summary>
    public void CompleteTrade(TraderVisitState visit, TradingOffer villageOffer, TradingOffer traderOffer) {
      if (DebugModes.Assertions)
        Assert.IsTrue(CanCompleteTrade(villageOffer, traderOffer));
      RemoveGoodsFromVillage(villageOffer);
      GrantGoodsFromTrader(traderOffer);
      RemoveGrantedGoodsFromTraderOffer(visit, traderOffer);
      SaveTradeStats(villageOffer, traderOffer);
      DispatchTradeEvents(villageOffer, traderOffer);
    }

    void RemoveGoodsFromVillage(TradingOffer villageOffer)
      => villageOffer.goods.Values
          .Where(g => g.offeredAmount > 0)
          .ForEach(g => Storage.Remove(g.ToOffered()));

    void GrantGoodsFromTrader(TradingOffer traderOffer)
      => traderOffer.goods.Values
          .Where(g => g.offeredAmount > 0)
          .ForEach(g => Storage.Store(g.ToOffered()));

    /// <summary>
    /// Every traded good must be listed in visit.goods by name; GetOfferIndex returns -1 for a
    /// missing name, which cannot index the array.
    /// </summary>
    void RemoveGrantedGoodsFromTraderOffer(TraderVisitState visit, TradingOffer traderOffer) {
      traderOffer.goods.Values
          .ForEach(g => visit.goods[GetOfferIndex(visit, g)] -= g.offeredAmount);
    }

    /// <summary>
    /// One goodSold event is raised per village good, then one total each for the sold and bought
    /// values.
    /// </summary>
    void DispatchTradeEvents(TradingOffer villageOffer, TradingOffer traderOffer) {
      villageOffer.goods.Values
          .ForEach(g => goodSoldSubject.OnNext(g.ToOffered()));
      waresSoldSubject.OnNext(GetValueInCurrency(villageOffer));
      waresBoughtSubject.OnNext(GetValueInCurrency(traderOffer));
    }

    /// <summary>
    /// Records the currency's base value on both the sold and bought sides of stats and events.
    /// </summary>
    public void TradeRouteCompleted(Good goodSold, Good currency) {
      Serviceable.StatsService.TradeCompleted(GetUnscalledValueInCurrency(currency), true);
      Serviceable.StatsService.TradeCompleted(GetUnscalledValueInCurrency(currency), false);
      waresSoldSubject.OnNext(GetUnscalledValueInCurrency(currency));
      waresBoughtSubject.OnNext(GetUnscalledValueInCurrency(currency));
    }

    int GetOfferIndex(TraderVisitState visit, TradingGood good)
      => Array.FindIndex(visit.goods, g => g.name == good.goodName);

    public TraderAssaultResult AssaultTrader(TraderVisitState visit)
      => assaultManager.AssaultTrader(GetTrader(visit), visit);
    #endregion

    #region Visits
    // QUERIES

    public bool IsMainTraderInTheVillage()
      => State.visit != null && State.visit.arrivalTime > State.lastDeparture;

    /// <summary>
    /// Blocking comes solely from active effects.
    /// </summary>
    public bool IsTradingBlocked()
      => Serviceable.EffectsService.IsTradeBlocked();

    /// <summary>
    /// Lists each desired good that storage has available, at its full stored amount.
    /// </summary>
    public List<Good> GetVillageOffer(TraderVisitState visit)
      => GetOfferFor(new(), Serviceable.StorageService.GetStorage(), GetTrader(visit));

    List<Good> GetOfferFor(List<Good> list, Storage storage, TraderModel trader) {
      foreach (var good in trader.desiredGoods)
        if (storage.IsAvailable(good.Name))
          list.Add(new Good(good.Name, storage.GetAmount(good.Name)));
      return list;
    }

    public TraderModel GetCurrentMainTrader()
      => GetTrader(GetCurrentMainVisit());

    public TraderModel GetTrader(TraderVisitState visit)
      => Serviceable.Settings.GetTrader(visit.trader);

    public TraderVisitState GetCurrentMainVisit()
      => State.visit;

    /// <summary>
    /// Returns the trader of the planned visit even while it is still travelling.
    /// </summary>
    public TraderModel GetNextMainTrader()
      => State.visit != null
        ? Serviceable.Settings.GetTrader(State.visit.trader)
        : null;

    /// <summary>
    /// The progress score is shifted by State.progressOffset before ranges are matched.
    /// </summary>
    int GetScore()
      => Serviceable.ProgressScoreService.GetScore() + State.progressOffset;

    float GetCurrentStayingTime(TraderVisitState visit)
      => Serviceable.GameTime - visit.arrivalTime;

    float GetNextArrivalProgress()
      => GetCurrentMainVisit().travelProgress;
    #endregion

    #region Debug
    /// <summary>
    /// Falls back to the first configured trader when no visit is planned.
    /// </summary>
    public void DebugTraderArrival() {
      if (DebugModes.Assertions)
        Assert.IsTrue(
            Serviceable.BuildingsService.TradingPosts.Count > 0,
            "No trading post constructed!");
      var trader = GetNextMainTrader();
      if (trader == null)
        trader = Serviceable.Settings.traders.First();
      DebugTraderArrival(trader);
    }

    /// <summary>
    /// Replaces any current visit and arrives at once, skipping travel.
    /// </summary>
    public void DebugTraderArrival(TraderModel trader) {
      State.visit = CreateVisit(trader);
      Arrive(trader);
    }

    /// <summary>
    /// The assertion runs only in debug; Leave runs regardless.
    /// </summary>
    public void ForceTraderDeparture() {
      if (DebugModes.Assertions)
        Assert.IsTrue(IsMainTraderInTheVillage(), "No trader in town!");
      Leave();
    }
    #endregion
    #region Trade calculations
    void SaveTradeStats(TradingOffer villageOffer, TradingOffer traderOffer) {
      Serviceable.StatsService.TradeCompleted(GetValueInCurrency(villageOffer), true);
      Serviceable.StatsService.TradeCompleted(GetValueInCurrency(traderOffer), false);
    }

    /// <summary>
    /// Sum of effect-modified sell values over offered amounts.
    /// </summary>
    public float GetValueInCurrency(TradingOffer offer)
      => offer.goods.Values
          .Sum(GetValueInCurrency);

    public float GetBuyValueInCurrency(TradingOffer offer)
      => offer.goods.Values
          .Sum(GetBuyValueInCurrency);

    /// <summary>
    /// The per-unit value is rounded before it is multiplied by the amount.
    /// </summary>
    float RoundTradeValue(float rawValue, int amount)
      => rawValue
          .RoundTo(2)
          * amount;

    /// <summary>
    /// Uses the good's base tradingSellValue without EffectsService price modifiers.
    /// </summary>
    public float GetUnscalledValueInCurrency(Good good)
      => RoundTradeValue(
          Serviceable.Settings.GetGood(good).tradingSellValue / GetTradeCurrencyValue(),
          good.amount);

    public float GetValueInCurrency(TradingGood good)
      => GetValueInCurrency(
          good.goodName,
          good.offeredAmount);

    public float GetBuyValueInCurrency(TradingGood good)
      => GetBuyValueInCurrency(
          good.goodName,
          good.offeredAmount);

    /// <summary>
    /// The effect-modified sell price is divided by the currency value. Example: a price of 6 with
    /// a currency value of 2 gives 3 per unit, so 4 units are worth 12.
    /// </summary>
    public float GetValueInCurrency(string name, int amount)
      => RoundTradeValue(
          Serviceable.EffectsService.GetTraderSellPriceFor(name)
            / GetTradeCurrencyValue(), amount);

    /// <summary>
    /// Buy values use the base setting and no effect modifiers.
    /// </summary>
    public float GetBuyValueInCurrency(string name, int amount)
      => RoundTradeValue(Serviceable.Settings.GetGood(name).tradingBuyValue / GetTradeCurrencyValue(), amount);

    public float GetValueInCurrency(GoodModel good)
      => GetValueInCurrency(good.Name, 1);

    public float GetBuyValueInCurrency(GoodModel good)
      => GetBuyValueInCurrency(good.Name, 1);

    /// <summary>
    /// Buy value divided by the currency's modified sell price, times 1 plus perk and state
    /// bonuses. Example: 30 / 3 × 1.2 = 12. Unrounded; PriceToCurrency rounds it when paid.
    /// </summary>
    public float GetValueInCurrency(EffectModel effect)
      => effect.tradingBuyValue
          / Serviceable.EffectsService.GetTraderSellPriceFor(Serviceable.Settings.tradeCurrency.Name)
          * GetEffectsPriceRate();

    float GetEffectsPriceRate()
      => 1
          + Serviceable.MetaStateService.Perks.traderMerchandisePriceBonusRates
          + Serviceable.StateService.Effects.traderMerchandisePriceBonusRates;

    public float GetTradeCurrencyValue()
      => Serviceable.Settings.tradeCurrency.tradingSellValue;
    #endregion

    #region Force arrival 
    /// <summary>
    /// Needs a current visit, so call CanForceArrival first. The price is charged later, on
    /// arrival, by PayForceArrivalPrice.
    /// </summary>
    public void ForceArrival() {
      State.visit.forced = true;
      State.visit.travelProgress = Config.forceArrivalProgress;
    }

    /// <summary>
    /// Forcing is allowed once per visit, only before the force threshold is reached, outside storm
    /// risk, and when the reputation cost fits.
    /// </summary>
    public bool CanForceArrival()
      => GetCurrentMainVisit() != null
        && !IsStormTooCloseToForce()
        && GetNextArrivalProgress() < Config.forceArrivalProgress
        && !GetCurrentMainVisit().forced
        && CanPayForceArrivalPrice();

    /// <summary>
    /// Strictly less, so a price that equals the remaining penalty cannot be paid.
    /// </summary>
    public bool CanPayForceArrivalPrice()
      => GetForceArrivalPrice() < Serviceable.ReputationService.GetPenaltyLeftToLoose();

    /// <summary>
    /// Storm always blocks. In Clearance, forcing is blocked if the season changes before the
    /// forced trader would still finish travelling.
    /// </summary>
    public bool IsStormTooCloseToForce() {
      if (Serviceable.CalendarService.Season == Season.Storm)
        return true;
      return Serviceable.CalendarService.Season == Season.Clearance
          && Serviceable.CalendarService.GetTimeTillNextSeasonChange() < GetForceArrivalTime(GetCurrentMainVisit());
    }

    /// <summary>
    /// forceCost × multiplier^usages. Example: a cost of 10, a multiplier of 1.5 and 2 usages give
    /// 22.5.
    /// </summary>
    public float GetForceArrivalPrice() {
      var price = Config.forceCost;
      for (var i = 0; i < State.forceArrivalUsages; i++)
        price *= Config.forceCostMultiplayer;
      return price;
    }

    /// <summary>
    /// Does nothing for unforced visits; usages rise only after paying, which raises the next
    /// price.
    /// </summary>
    public void PayForceArrivalPrice() {
      if (!GetCurrentMainVisit().forced)
        return;
      Serviceable.ReputationService.AddReputationPenalty(
          GetForceArrivalPrice(),
          ReputationChangeSource.Other,
          true,
          Config.forceArrivalReputationPrompt.Text);
      State.forceArrivalUsages++;
    }
    #endregion
    #region Merchandise
    /// <summary>
    /// Rounds a currency value to whole units of the trade currency.
    /// </summary>
    public Good PriceToCurrency(float amount)
      => new(
          Serviceable.Settings.tradeCurrency.Name,
          amount.RoundToInt());

    /// <summary>
    /// Currency is taken first, then the effect is applied, recorded and marked bought.
    /// </summary>
    public void CompleteTrade(TraderVisitState visit, EffectModel effect) {
      RemoveCurrencyFor(effect);
      ConsumeEffect(effect);
      SaveTradeStats(effect);
      RemoveEffectFromOffer(visit, effect);
      FireTransactionEvent(effect);
    }

    void RemoveCurrencyFor(EffectModel effect)
      => Serviceable.StorageService
          .GetStorage()
          .Remove(PriceToCurrency(GetValueInCurrency(effect)));

    void ConsumeEffect(EffectModel effect)
      => effect.Apply(EffectContextType.None);

    void SaveTradeStats(EffectModel effect)
      => Serviceable.StatsService.TradeCompleted(
          GetValueInCurrency(effect),
          false);

    /// <summary>
    /// Marks the effect as bought; the key stays in the dictionary.
    /// </summary>
    void RemoveEffectFromOffer(TraderVisitState visit, EffectModel effect)
      => visit.effects[effect.Name] = true;

    void FireTransactionEvent(EffectModel effect) {
      waresBoughtSubject.OnNext(GetValueInCurrency(effect));
      merchandiseBoughtSubject.OnNext(effect);
    }
    #endregion

    /// <summary>
    /// Clamps each offered amount to [0, stored] and puts the rest in storageAmount. Example:
    /// stored 10 with 14 offered gives 10 and 0; -3 offered gives 0 and 10.
    /// </summary>
    public void ValidateVillageOffer(TradingOffer offer)
      => offer.goods.Values.ForEach(g => {
        var max = Serviceable.StorageService.GetAmount(g.goodName);
        g.offeredAmount = Mathf.Clamp(g.offeredAmount, 0, max);
        g.storageAmount = max - g.offeredAmount;
      });

    /// <summary>
    /// Remaining time is the scaled duration × (1 − progress). Example: 100 / 2 × (1 − 0.4) = 30.
    /// </summary>
    public float GetTimeLeftTo(TraderVisitState visit) {
      var timeLeft = (visit.travelRawDuration / Serviceable.EffectsService.GetTraderIntervalRate())
          * (1 - visit.travelProgress);
      return Mathf.Max(0, timeLeft);
    }

    /// <summary>
    /// Travel time still left after a forced jump to forceArrivalProgress, used for the storm
    /// check.
    /// </summary>
    public float GetForceArrivalTime(TraderVisitState visit) {
      var timeLeft = (visit.travelRawDuration / Serviceable.EffectsService.GetTraderIntervalRate())
          * (1 - Config.forceArrivalProgress);
      return Mathf.Max(0, timeLeft);
    }

    /// <summary>
    /// Becomes negative once the trader overstays, until CheckForLeaving sends it off.
    /// </summary>
    public float GetStayingTimeLeft(TraderVisitState visit)
      => GetTrader(visit).stayingTime - GetCurrentStayingTime(visit);

    /// <summary>
    /// Extra visits arrive immediately and stay until RemoveExtraVisit; buildingId must be nonzero
    /// for the visit to count as extra.
    /// </summary>
    public void AddExtraVisit(TraderModel trader, int buildingId) {
      var visit = CreateVisit(trader, buildingId);
      visit.arrivalTime = Serviceable.GameTime;
      State.extraVisits.Add(visit);
      extraTraderAddedSubject.OnNext(visit);
    }

    /// <summary>
    /// An unknown source is logged and ignored.
    /// </summary>
    public void RemoveExtraVisit(int sourceId) {
      var visit = FindVisitBySource(sourceId);
      if (visit == null) {
        Log.Error($"Can't find visit for {sourceId}");
        return;
      }
      State.extraVisits.Remove(visit);
      extraTraderRemovedSubject.OnNext(visit);
    }

    /// <summary>
    /// Returns the first extra visit with that source, or null.
    /// </summary>
    public TraderVisitState FindVisitBySource(int sourceId)
      => State.extraVisits.Find(v => v.sourceId == sourceId);

    /// <summary>
    /// Units of a good the village must offer to cover the trader's buy value, rounded up. Example:
    /// 10 − 7.5 = 2.5 missing at 1.2 per unit gives 2.08, so 3 are added. Clamped to [0,
    /// available].
    /// </summary>
    public int GetAutoTradeAmount(
        string name,
        TradingOffer village,
        TradingOffer trader) {
      var missing = (Serviceable.TradeService.GetBuyValueInCurrency(trader).RoundTo(2)
          - Serviceable.TradeService.GetValueInCurrency(village).RoundTo(2))
          .RoundTo(2);
      var add = Mathf.CeilToInt(
          (missing / GetValueInCurrency(
              Serviceable.Settings.GetGood(name)))
          .RoundTo(2));
      return Mathf.Clamp(village.goods[name].offeredAmount + add, 0,
          village.goods[name].ToSum().amount);
    }
    /// <summary>
    /// Mirror case: trader units that fit into the village's surplus, rounded down. Example: 2.5 /
    /// 1.2 gives 2.08, so 2 are added. Clamped to the trader's stock.
    /// </summary>
    public int GetAutoTradeAmountForTrader(
        string name,
        TradingOffer village,
        TradingOffer trader) {
      var missing = (Serviceable.TradeService.GetValueInCurrency(village).RoundTo(2)
          - Serviceable.TradeService.GetBuyValueInCurrency(trader).RoundTo(2))
          .RoundTo(2);
      var add = Mathf.FloorToInt(
          (missing / GetBuyValueInCurrency(
              Serviceable.Settings.GetGood(name)))
          .RoundTo(2));
      return Mathf.Clamp(trader.goods[name].offeredAmount + add, 0,
          trader.goods[name].ToSum().amount);
    }
  }

  /// <summary>
  /// Outcome of AssaultTrader: goods and effects taken, consequences and villagers killed.
  /// </summary>
  public class TraderAssaultResult {
    public List<Good> goods;
    public List<EffectModel> stolenEffects;
    public List<EffectModel> consequences;
    public int villagersKilled;
  }

  /// <summary>
  /// Pairs a visit with a callback to run when an assault is picked; the callback may be null.
  /// </summary>
  public class TraderAssaultRequest {
    public TraderVisitState visit;
    public System.Action onAssaultPicked = null;
    public TraderAssaultRequest(TraderVisitState visit, System.Action onAssaultPicked) {
      this.visit = visit;
      this.onAssaultPicked = onAssaultPicked;
    }
  }
}
