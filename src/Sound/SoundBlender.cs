/*
 * Crossfades between two AudioSources: one active and one idle. Play loads the new clip on the
 * idle source and fades it in while the active one fades out. When the fade-out completes, the
 * roles swap. Volume is the sound's own volume times a reactive preference, reapplied whenever the
 * preference changes.
 */
namespace Rendania.Sound
{
	using DG.Tweening;
	using Rendania.Model.Sound;
	using Rendania.Services;
	using System;
	using UniRx;
	using UnityEngine;

	public class SoundBlender : Serviceable, IDisposable
	{
		readonly AudioSource[] audioSources;

		readonly Tween[] tweens;

		readonly ReactiveProperty<float> volumeProperty;

		SoundModel currentSound;

		int activeIndex = 0;

		AudioSource Active => audioSources[activeIndex];

		AudioSource NotActive => audioSources[NotActiveIndex];

		/// <summary>
		/// The index alternates between 0 and 1, so only the first two sources take part.
		/// </summary>
		int NotActiveIndex => (activeIndex + 1) % 2;

		readonly CompositeDisposable disposables
			= new();

		public SoundBlender(AudioSource[] audioSources, ReactiveProperty<float> volumeProperty)
		{
			this.audioSources = audioSources;
			tweens = new Tween[audioSources.Length];
			this.volumeProperty = volumeProperty;
			Disable();
			PrepareForVolumeChanges();
		}

		public void Play(SoundModel sound)
		{
			Play(sound, sound.GetPitch());
		}

		public void Play(SoundModel sound, float pitch)
		{
			// Passing the same model again does not blend. It restarts the active source only if
			// it has stopped, and it keeps the source playing without a restart if it is still
			// playing.
			if (sound == currentSound)
			{
				PlayAgain(sound, pitch);
				return;
			}

			currentSound = sound;
			Blend(sound.Clip, GetTargetVolume(sound), pitch);
		}

		void Blend(AudioClip clip, float volume, float pitch)
		{
			NotActive.clip = clip;
			NotActive.volume = 0;
			NotActive.pitch = pitch;
			NotActive.enabled = true;
			NotActive.Play();
			tweens[activeIndex] = NotActive.DOFade(volume, Sounds.musicBlendingTime);
			tweens[NotActiveIndex] = Active
				.DOFade(0, Sounds.musicBlendingTime)
				.OnComplete(ChangeActive);
		}

		/// <summary>
		/// Runs when the old source's fade-out completes. The old source is disabled and cleared,
		/// and the newly faded-in source becomes active.
		/// </summary>
		void ChangeActive()
		{
			Active.enabled = false;
			Active.clip = null;
			activeIndex = NotActiveIndex;
		}

		void PlayAgain(SoundModel sound, float pitch)
		{
			if (Active.isPlaying)
			{
				return;
			}
			Active.pitch = pitch;
			Active.volume = GetTargetVolume(sound);
			Active.Play();
		}

		void StopBlenidng()
		{
			foreach (var t in tweens)
			{
				t.Kill();
			}
		}

		/// <summary>
		/// Any running crossfade is killed. The active source then fades to 0 in 0.01 seconds and
		/// stops, which avoids an abrupt cut.
		/// </summary>
		public void Stop()
		{
			StopBlenidng();
			Active
				.DOFade(0, .01f)
				.OnComplete(Active.Stop);
		}

		float GetTargetVolume(SoundModel sound)
		{
			return sound.GetVolume() * volumeProperty.Value;
		}

		void Disable()
		{
			foreach (var source in audioSources)
			{
				source.enabled = false;
			}
		}

		void PrepareForVolumeChanges()
		{
			Stop();
			volumeProperty
				.Subscribe(v => AdjustVolume())
				.AddTo(disposables);
		}

		/// <summary>
		/// Nothing has been played yet, so there is no volume to scale.
		/// </summary>
		void AdjustVolume()
		{
			if (currentSound == null)
			{
				return;
			}
			foreach (var source in audioSources)
			{
				source.volume = currentSound.GetVolume() * volumeProperty.Value;
			}
		}

		public void Dispose()
		{
			disposables.Dispose();
		}
	}
}
