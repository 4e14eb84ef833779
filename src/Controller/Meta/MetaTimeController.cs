using Rendania.Model.State;
using UniRx;

namespace Rendania.Controller.Meta
{
    /// <summary>
    /// Adds elapsed TimeService time to the meta play-time counters at a fixed interval.
    /// </summary>
    public class MetaTimeController : MB
    {
        private long lastUpdateTime;
        private MetaStats MetaStats => MetaStateService.Stats;

        private void Start()
        {
            CallWhenMetaControllerReady(SetUp);
        }

        private void SetUp()
        {
            SaveUpdateTime();
            // The subscription is tied to this component with AddTo, so it ends along with the
            // component.
            RXService.Interval(1).Subscribe(_ => SlowUpdate()).AddTo(this);
        }

        private void SaveUpdateTime()
        {
            lastUpdateTime = TimeService.Time;
        }

        private void SlowUpdate()
        {
            var delta = TimeService.Time - lastUpdateTime;
            // The delta is scaled by 0.001, so a delta of 1500 adds 1.5 to each counter. Resetting
            // lastUpdateTime afterwards keeps any span from being counted twice.
            MetaStats.timeSpentInGame += delta * 0.001;
            MetaStats.timeSpentInCurrentSession += delta * 0.001f;
            SaveUpdateTime();
        }
    }
}
