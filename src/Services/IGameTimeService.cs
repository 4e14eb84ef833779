/*
 * Exposes the game clock as scaled and unscaled time and delta values, plus a reactive time value
 * that subscribers can observe.
 */
using UniRx;

namespace Rendania.Services
{
    public interface IGameTimeService : IGameService, IService
    {
        float Time { get; }
        float UnscaledTime { get; }
        float DeltaTime { get; }
        float UnscaledDeltaTime { get; }
        float ClampedDeltaTime { get; }

        ReactiveProperty<float> ReactiveTime { get; }
    }
}
