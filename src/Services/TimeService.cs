/*
 * Provides UTC clock values, conversions between DateTime and milliseconds since the Unix epoch,
 * and a per-frame time budget. After loading, the frame start tick is reset at every end of frame,
 * and HasExceededFrameTime reports whether 30 or more TickCount milliseconds have passed since
 * then.
 */
using System;
using System.Diagnostics;
using Cysharp.Threading.Tasks;
using UniRx;
using Debug = System.Diagnostics.Debug;
using Object = System.Object;

namespace Rendania.Services
{
    public class TimeService : Service, ITimeService
    {
        public DateTime UtcNow => DateTime.UtcNow;
        public DateTime Epoch => epoch;
        public long Time => Convert.ToInt64((DateTime.UtcNow - epoch).TotalMilliseconds);
        /// <summary>
        /// Before loading, frameStartTicks is 0, so this compares TickCount itself against the
        /// budget.
        /// </summary>
        public bool HasExceededFrameTime => Environment.TickCount - frameStartTicks >= TicksPerFrame;

        public static readonly DateTime epoch = new(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private const int TicksPerFrame = 30;
        private int frameStartTicks;

        public long DateTimeToMs(DateTime d)
        {
            return Convert.ToInt64((d - epoch).TotalMilliseconds);
        }

        public DateTime MsToDateTime(long ms)
        {
            return epoch.AddMilliseconds(ms);
        }

        /// <summary>
        /// Same instant as MsToDateTime, converted to the machine's local zone.
        /// </summary>
        public DateTime MsToLocalDateTime(long ms)
        {
            return epoch.AddMilliseconds(ms).ToLocalTime();
        }

        protected override UniTask OnLoading()
        {
            UniRx.Observable.EveryEndOfFrame()
                .Subscribe(_ => UpdateTicks());
            return UniTask.CompletedTask;
        }

        private void UpdateTicks()
        {
            frameStartTicks = Environment.TickCount;
        }
    }
}
