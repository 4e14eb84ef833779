/*
 * Builds a fixed set of game monitors when loading and initialises each one with the shared alerts
 * property and the service's destroy disposables. This lets every monitor feed one observable
 * alert list and tie its subscriptions to the service's lifetime. Dismissing an alert flags it in
 * place and force-notifies the same list, because assigning an unchanged reference would not
 * notify subscribers.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Services.Monitors;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
    public class MonitorsService : GameService, IMonitorsService
    {
        /// <summary>
        /// Starts with an empty list, so subscribers receive a non-null value as soon as they
        /// subscribe.
        /// </summary>
        private readonly ReactiveProperty<List<MonitorAlert>> alerts = new(new List<MonitorAlert>());

        private GameMonitor[] monitors;

        public IObservable<List<MonitorAlert>> Alerts => alerts;

        protected override UniTask OnLoading()
        {
            CreateMonitors();
            InitMonitors();

            return base.OnLoading();
        }

        private void CreateMonitors()
        {
            monitors = new GameMonitor[]
            {
                new GoodsMonitor(),
                new GoodsCategoryMonitor(),
                new GathererHutsMonitor(),
                new MinesMonitor(),
                new CampsMonitor(),
                new HearthsMonitor(),
                new FoodMonitor(),
                new StarvationMonitor(),
                new RacesResolveMonitor(),
                new FarmsMonitor(),
                new UnresolvedRelicsMonitor(),
                new UnseenRelicsMonitor(),
                new UnstartedRelicsMonitor(),
                new BuildingsAmountMonitor(),
                new ProfessionAmountMonitor(),
                new NoBuildersMonitor(),
                new NewOrdersMonitor(),
                new CompletedOrdersMonitor(),
                new CompletedTimedOrdersMonitor(),
                new ReputationRewardsMonitor(),
                new SeasonRewardsMonitor(),
                new NewcomersMonitor(),
                new NoTreesMarkedMonitor(),
                new TooManyTreesMarkedMonitor(),
                new NoCompletedOrdersMonitor(),
                new NoFirekeeperMonitor(),
                new TimeSpentMonitor(),
                new TraderMonitor(),
                new ExtraTradersMonitor(),
                new TradeRoutesMonitor(),
                new BlightMonitor(),
                new DangerousGladeTooSoonMonitorMonitor(),
                new DeadlyHostilityMonitor(),
                new PaymentsMonitor(),
                new SealPlaguesMonitor()
            };
        }

        private void InitMonitors()
        {
            foreach (var monitor in monitors)
            {
                // Each monitor gets the property itself rather than a copy of the list, so its
                // alert changes reach the same observers.
                monitor.Init(alerts, destroyDisposables);
            }
        }

        public void DismissAlert(MonitorAlert alert)
        {
            alert.dismissed = true;
            // The list reference does not change, so a forced notify is the only way subscribers
            // see the dismissed flag.
            alerts.SetValueAndForceNotify(alerts.Value);
        }
    }
}
