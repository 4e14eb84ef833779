/*
 * Game-speed contract. Scale is a reactive property holding the current speed, and OnTimeChanged
 * pushes a bool on time changes. Lock takes an owner object, and Release and SwitchLock take an
 * owner object as well.
 */
using System;
using UniRx;

namespace Rendania.Services {
  public interface ITimeScaleService : IGameService {
    Subject<bool> OnTimeChanged { get; }
    ReactiveProperty<float> Scale { get; }

    void Change(float scale, bool userBased, bool force = false);
    void Unpause(bool userBased = false);
    void Pause(bool userBased = false);
    bool IsPaused();
    void Lock(object owner, Action playerInputCallback = null, bool disableLockSound = false);
    void Release(object owner, bool autoUnpause = true);
    void SwitchLock(object owner, bool isLocked);
    void SaveGameSpeed();
  }
}
