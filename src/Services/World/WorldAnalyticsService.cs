/*
 * Creates the cycle and world-events analytics modules on load, both sending through the shared
 * analytics sender, initializes them, and disposes them when the service is destroyed.
 */
using Cysharp.Threading.Tasks;
using Rendania.Services.Analytics;
using Rendania.Services.World.Analytics;

namespace Rendania.Services.World
{
    public class WorldAnalyticsService : Service, IWorldAnalyticsService
    {
        public CycleAnalytics Cycle { get; private set; }
        public WorldEventsAnalytics WorldEvents { get; private set; }

        protected override UniTask OnLoading()
        {
            CreateModules();
            InitModules();
            return base.OnLoading();
        }

        private void CreateModules()
        {
            // Both modules are constructed before either one is initialized.
            Cycle = new CycleAnalytics(GetSender());
            WorldEvents = new WorldEventsAnalytics(GetSender());
        }

        private void InitModules()
        {
            Cycle.Init();
            WorldEvents.Init();
        }

        public override void OnDestroy()
        {
            // The null-conditional calls cover destruction that happens before loading has created
            // the modules.
            Cycle?.Dispose();
            WorldEvents?.Dispose();
            base.OnDestroy();
        }

        public IAnalyticsSender GetSender()
        {
            return Serviceable.AnalyticsService.Sender;
        }
    }
}
