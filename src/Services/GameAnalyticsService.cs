/*
 * Builds the per-topic analytics modules when the service loads and gives each one a sender chosen
 * by game mode. The modules are constructed first and then initialized. On destroy, the
 * initialized ones are disposed, and the null-conditional calls tolerate a destroy that happens
 * before loading created them.
 */
using Cysharp.Threading.Tasks;
using Rendania.Services.Analytics;

namespace Rendania.Services
{
    public class GameAnalyticsService : GameService, IGameAnalyticsService
    {
        public YearlyAnalytics Yearly { get; private set; }
        public BuildingsAnalytics Buildings { get; private set; }
        public GameResultAnalytics GameResult { get; private set; }
        public GameStartAnalytics GameStart { get; private set; }
        public CornerstonesAnalytics Cornerstones { get; private set; }
        public OrdersAnalytics Orders { get; private set; }
        public GameFunnelAnalytics GameFunnel { get; private set; }

        protected override UniTask OnLoading()
        {
            CreateModules();
            InitModules();

            return base.OnLoading();
        }

        protected override IService[] GetDependencies()
        {
            return new IService[] { Serviceable.StateService };
        }

        void CreateModules()
        {
            Yearly = new YearlyAnalytics(GetSender());
            Buildings = new BuildingsAnalytics(GetSender());
            GameResult = new GameResultAnalytics(GetSender());
            GameStart = new GameStartAnalytics(GetSender());
            Cornerstones = new CornerstonesAnalytics(GetSender());
            Orders = new OrdersAnalytics(GetSender());
            GameFunnel = new GameFunnelAnalytics(GetSender());
        }

        /// <summary>
        /// Only five modules get Init here and Dispose in OnDestroy. GameResult and GameStart are
        /// constructed but are neither initialized nor disposed.
        /// </summary>
        void InitModules()
        {
            Yearly.Init();
            Buildings.Init();
            Cornerstones.Init();
            Orders.Init();
            GameFunnel.Init();
        }

        public override void OnDestroy()
        {
            Yearly?.Dispose();
            Buildings?.Dispose();
            Cornerstones?.Dispose();
            Orders?.Dispose();
            GameFunnel?.Dispose();
            base.OnDestroy();
        }

        /// <summary>
        /// Challenge and custom games get a new DebugSender(false) on every call, so each module
        /// holds its own instance. All other games share the analytics service's Sender.
        /// </summary>
        public IAnalyticsSender GetSender()
        {
            if (Serviceable.ConditionsService.IsChallange() || Serviceable.ConditionsService.IsCustomGame())
                return new DebugSender(false);

            return Serviceable.AnalyticsService.Sender;
        }
    }
}
