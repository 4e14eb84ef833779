/*
 * Clock contract with the current UTC time, an epoch, a long time value, conversions between
 * DateTime and milliseconds, and a frame-time flag.
 */
using System;

namespace Rendania.Services {
  public interface ITimeService : IService {
    DateTime UtcNow { get; }
    DateTime Epoch { get; }
    long Time { get; }
    long DateTimeToMs(DateTime d);
    DateTime MsToDateTime(long ms);
    DateTime MsToLocalDateTime(long ms);
    bool HasExceededFrameTime { get; }
  }
}
