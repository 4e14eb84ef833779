/*
 * Owns game speed. The Scale property is mirrored into Unity's Time.timeScale, and SetScale also
 * writes the blackboard's global scale. Speed changes through Change from keyboard shortcuts,
 * pause toggling and owner-keyed locks. The first lock pauses with force, and while any lock
 * exists Change refuses and runs a lock's input callback for user requests. Releasing the last
 * lock can unpause. An effect-driven pause block prevents pausing to zero unless forced, and
 * lastPauseScale remembers the speed Unpause returns to.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.PlayerLoop;

namespace Rendania.Services
{
    public class TimeScaleService : GameService, ITimeScaleService
    {
        /// <summary>
        /// Per-owner lock data: a callback run when the player tries to change speed while locked,
        /// and whether the failure sound is suppressed.
        /// </summary>
        private class TimeLock
        {
            public System.Action playerInputCallback;
            public bool disableLockSound;

            public TimeLock(System.Action playerInputCallback, bool disableLockSound)
            {
                this.playerInputCallback = playerInputCallback;
                this.disableLockSound = disableLockSound;
            }
        }

        /// <summary>
        /// Index 0 is pause. The GameSpeed1 to GameSpeed4 shortcuts map to indices 1 to 4, and
        /// SpeedUp and SlowDown step through this order.
        /// </summary>
        public static readonly float[] Speeds = new[] { 0f, 1f, 1.5f, 2f, 3f };

        public Subject<bool> OnTimeChanged { get; } = new ();
        
        public ReactiveProperty<float> Scale { get; } = new ();

        /// <summary>
        /// Starts at 1, so Unpause without a prior recorded pause returns to normal speed.
        /// </summary>
        private float lastPauseScale = 1f;

        protected override IService[] GetDependencies() =>
            new IService[] { Serviceable.StateService };

        protected override Cysharp.Threading.Tasks.UniTask OnLoading()
        {
            RestoreTime();
            PrepareForChanges();
            // Input polling starts only from the init callback, not during loading.
            Serviceable.Services.AddInitCallback(InitUpdate);
            return base.OnLoading();
        }

        private void InitUpdate()
        {
            Serviceable.RXService.EveryUpdate()
                .Subscribe(_ => SelfUpdate())
                .AddTo(destroyDisposables);
        }

        /// <summary>
        /// Must be done separately to avoid recalculating all time life cycle
        /// </summary>
        private void PrepareForChanges()
        {
            // Subscribing after RestoreTime lets the restored value reach Time.timeScale through
            // the initial emission of UniRx's ReactiveProperty.
            Scale.Subscribe(ReactToScaleChange)
                .AddTo(destroyDisposables);
        }

        private void ReactToScaleChange(float scale) =>
            Time.timeScale = scale;

        /// <summary>
        /// When pausing is blocked, a saved pause is lifted: a saved 0 becomes 1, while a saved 2
        /// stays 2.
        /// </summary>
        private void RestoreTime()
        {
            // Using Max, because someone could add some time with blackboard
            SetScale(
                IsPauseBlocked()
                    ? Mathf.Max(1, Serviceable.StateService.Engine.timeScale)
                    : Serviceable.StateService.Engine.timeScale
            );
        }
        
        public void Change(float scale, bool userBased, bool force = false)
        {
            // While timeLock reports locked and the game is running, every change is dropped
            // silently, whether user-based or not.
            if (timeLock.IsLocked() && !IsPaused())
            {
                return;
            }

            // Owner locks freeze the speed. Only user-based attempts get feedback, through the
            // lock's sound and callback.
            if (IsLocked())
            {
                if (userBased)
                {
                    ReactToLockedImput();
                }

                return;
            }

            // force lets Lock pause the game even when an effect blocks pausing.
            if (IsPauseBlocked() && scale == 0 && !force)
            {
                if (userBased)
                {
                    Serviceable.SoundsManager.PlayFailedSound();
                }

                return;
            }

            // The running speed is remembered for Unpause. When pausing while already paused, 1 is
            // stored instead.
            if (scale == 0)
            {
                // Save pause 
                lastPauseScale = Scale.Value != 0 ? Scale.Value : 1;
            }

            SetScale(scale);
            // Subscribers learn whether the player caused the change.
            OnTimeChanged.OnNext(userBased);
        }

        private void SetScale(float scale)
        {
            Log.Info($"[Speed] Change speed to {scale}");

            Scale.Value = scale;
            Serviceable.BlackboardService.GlobalTimeScale.Value = scale;
        }

        private void ReactToLockedImput()
        {
            // Uses the first lock the dictionary enumerates.
            var great = locks.Values.First();
            if (!great.disableLockSound)
            {
                Serviceable.SoundsManager.PlayFailedSound();
            }

            great.playerInputCallback?.Invoke();
        }

        /// <summary>
        /// Runs every frame. Several shortcuts can fire in the same frame and are handled in this
        /// order.
        /// </summary>
        private void SelfUpdate()
        {
            if (Serviceable.InputService.WasTriggered(Serviceable.InputConfig.TimeSlower))
            {
                SlowDown();
            }

            if (Serviceable.InputService.WasTriggered(Serviceable.InputConfig.TimeFaster))
            {
                SpeedUp();
            }

            if (Serviceable.InputService.WasTriggered(Serviceable.InputConfig.Pause))
            {
                SwitchPause();
            }

            if (Serviceable.InputService.WasTriggered(Serviceable.InputConfig.GameSpeed1))
            {
                Change(Speeds[1], true);
            }

            if (Serviceable.InputService.WasTriggered(Serviceable.InputConfig.GameSpeed2))
            {
                Change(Speeds[2], true);
            }

            if (Serviceable.InputService.WasTriggered(Serviceable.InputConfig.GameSpeed3))
            {
                Change(Speeds[3], true);
            }

            if (Serviceable.InputService.WasTriggered(Serviceable.InputConfig.GameSpeed4))
            {
                Change(Speeds[4], true);
            }
        }

        private void SpeedUp()
        {
            // At the top speed the request fails audibly. Example: 1.5 moves to 2, and an unlisted
            // 1.2 moves to 1.5.
            if (Scale.Value >= Speeds.Last())
            {
                Serviceable.SoundsManager.PlayFailedSound();
                return;
            }

            // Takes the nearest step above the current scale, which also covers a scale off the list.
            Change(Speeds.First(s => s > Scale.Value), userBased: true);
        }

        private void SlowDown()
        {
            // At pause the request fails audibly. Example: 2 moves to 1.5, and 1 moves to 0, which
            // pauses.
            if (Scale.Value <= Speeds.First())
            {
                Serviceable.SoundsManager.PlayFailedSound();
                return;
            }

            // Takes the nearest step below the current scale, which also covers a scale off the list.
            Change(Speeds.Last(s => s < Scale.Value), userBased: true);
        }

        private void SwitchPause()
        {
            if (IsPaused())
            {
                Unpause(true);
            }
            else
            {
                Pause(true);
            }
        }

        public void Unpause(bool userBased = false)
        {
            if (!IsPaused())
            {
                return;
            }

            // Returns to the speed recorded when the pause was made through Change.
            Change(lastPauseScale, userBased: userBased);
        }

        public void Pause(bool userBased = false)
        {
            Change(0, userBased: userBased);
        }

        public bool IsPaused() =>
            Scale.Value == 0;

        #region Lock

        private Lockable timeLock = new ();
        private Dictionary<object, TimeLock> locks = new ();

        public void Lock(object owner, System.Action playerInputCallback, bool disableLockSound = false)
        {
            // A second Lock by the same owner is ignored and keeps the original callback.
            if (locks.ContainsKey(owner))
            {
                return;
            }

            if (DebugModes.DeepLogs)
            {
                Log.Info($"[TIME] Lock: {owner}");
            }

            // Only the first lock pauses, and it is forced through any pause block; a game already
            // paused stays paused.
            if (!IsLocked() && !IsPaused())
            {
                Change(0, false, force: true);
            }

            locks.Add(owner, new TimeLock(playerInputCallback, disableLockSound));
        }

        public void Release(object owner, bool autoUnpause = true)
        {
            if (!locks.ContainsKey(owner))
            {
                return;
            }

            if (DebugModes.DeepLogs)
            {
                Log.Info($"[TIME] Release: {owner}");
            }

            // When the last lock is released, the game resumes if autoUnpause is set, or always
            // when pausing is blocked. Unpause does nothing if the game is not paused.
            locks.Remove(owner);
            if (!IsLocked())
            {
                if (autoUnpause || IsPauseBlocked())
                {
                    Unpause();
                }
            }
        }

        public void SwitchLock(object owner, bool isLocked)
        {
            if (isLocked)
            {
                // Locks made this way carry no input callback.
                Lock(owner, null);
            }
            else
            {
                Release(owner);
            }
        }

        public bool IsLocked() =>
            locks.Count > 0;

        #endregion

        /// <summary>
        /// Returns false until EffectsService has loaded, so loading code can call it early.
        /// </summary>
        private bool IsPauseBlocked() =>
            Serviceable.EffectsService.Loaded && Serviceable.EffectsService.IsPauseBlocked();

        public override void OnDestroy()
        {
            // Resets Unity's time scale so it does not stay paused or sped up after the service is
            // destroyed.
            Time.timeScale = 1;
            // Is for some reasons called more than once after the game quits.
            if (Serviceable.Controller != null)
            {
                Serviceable.BlackboardService.GlobalTimeScale.Value = 1;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Stores the current speed in engine state, where RestoreTime reads it on the next load.
        /// </summary>
        public void SaveGameSpeed() =>
            Serviceable.StateService.Engine.timeScale = Scale.Value;
    }
}
