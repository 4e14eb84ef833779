/*
 * Runs a timer-driven loop that plays ambient clips on one AudioSource. Subclasses supply the
 * interval range, a gate and the next clip. SetUp must be called first: it schedules the first
 * play and registers SlowUpdate, and nothing plays without it. When a slow update is due and the
 * gate passes, the next time is scheduled before the clip is picked.
 */
namespace Rendania.Sound
{
	using Rendania.Model.Sound;
	using UnityEngine;

	public abstract class BaseAmbientSoundsManager : GameMB
	{
		[SerializeField]
		AudioSource audioSource;

		float nextSoundTime;

		protected abstract Vector2 Interval { get; }

		protected abstract SoundModel GetNextSound();

		protected abstract bool CanPlaySound();

		public void SetUp()
		{
			ScheduleNextSound();
			SetUpSlowUpdate(SlowUpdate);
		}

		void ScheduleNextSound()
		{
			// Interval.Random() picks an offset from the subclass range, measured on GameTime.
			nextSoundTime = GameTime + Interval.Random();
		}

		void SlowUpdate()
		{
			CheckForSound();
		}

		void CheckForSound()
		{
			// If the due time has passed but the gate fails, nothing is rescheduled, so a sound
			// plays on the first slow update where the gate passes again.
			if (!ShouldPlay())
			{
				return;
			}
			// Rescheduling comes before picking the clip, so a null clip still uses up this slot.
			ScheduleNextSound();
			PlaySound(GetNextSound());
		}

		bool ShouldPlay()
		{
			if (GameTime < nextSoundTime)
			{
				return false;
			}
			return CanPlaySound();
		}

		void PlaySound(SoundModel sound)
		{
			if (sound == null)
			{
				return;
			}
			audioSource.clip = sound.Clip;
			// The ambient volume preference is read only at play time, so a change affects the
			// next clip, not one already playing.
			audioSource.volume = sound.GetVolume() * MB.ClientPrefsService.AmbientVolume.Value;
			audioSource.pitch = sound.GetPitch();
			audioSource.Play();
		}

		void EditorSetUp()
		{
			this.EnsureComponent(audioSource, out audioSource);
		}
	}
}
