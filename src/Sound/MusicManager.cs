/*
 * Owns two SoundBlenders, one for music and one for ambience, each bound to its volume preference.
 * PlayMusic and PlayAmbient keep a track looping: each pick starts a timer that fires before the
 * clip ends and picks again. Ambient pitch follows the global time scale through a curve. Start
 * must run before Play or Stop calls, because it creates the blenders.
 */
namespace Rendania.Sound
{
	using DG.Tweening;
	using Rendania.Model;
	using Rendania.Model.Sound;
	using System;
	using UniRx;
	using UnityEngine;

	public class MusicManager : GameMB
	{
		[SerializeField]
		AudioSource[] musicSources;

		[SerializeField]
		AudioSource[] ambientSources;

		SoundBlender musicBlender;

		SoundBlender ambientBlender;

		IDisposable musicChangeRoutine;

		IDisposable ambientChangeRoutine;

		void Start()
		{
			CreateBlenders();
			PrepareForGameSpeedChanges();
		}

		void CreateBlenders()
		{
			musicBlender = new(musicSources, MB.ClientPrefsService.MusicVolume);
			musicBlender.AddTo(this);
			ambientBlender = new(ambientSources, MB.ClientPrefsService.AmbientVolume);
			ambientBlender.AddTo(this);
		}

		/// <summary>
		/// The previous timer is disposed first, so at most one pending switch exists per channel.
		/// It fires musicBlendingTime seconds before the clip ends, so the crossfade to the next
		/// pick overlaps the clip's tail. If the same SoundModel is picked again, the blender
		/// restarts it only if it has stopped.
		/// </summary>
		public void PlayMusic(SoundRef track)
		{
			var sound = track.GetNext();
			musicChangeRoutine?.Dispose();
			musicChangeRoutine = MB.RXService
				.Timer(sound.Clip.length - Sounds.musicBlendingTime, true)
				.Subscribe(_ => PlayMusic(track))
				.AddTo(this);

			musicBlender.Play(sound);
		}

		public void PlayAmbient(SoundRef track)
		{
			var sound = track.GetNext();
			ambientChangeRoutine?.Dispose();
			ambientChangeRoutine = MB.RXService
				.Timer(sound.Clip.length - Sounds.musicBlendingTime, true)
				.Subscribe(_ => PlayAmbient(track))
				.AddTo(this);

			// Ambience takes its pitch from the current time scale, not from the sound, so it
			// matches what TweenPitch would set.
			ambientBlender.Play(sound, GetCurrentAmbietnPitch());
		}

		void PrepareForGameSpeedChanges()
		{
			MB.BlackboardService
				.GlobalTimeScale
				.Subscribe(AdjustToGameSpeed)
				.AddTo(this);
		}

		/// <summary>
		/// Only ambient sources change pitch; music keeps its own pitch.
		/// </summary>
		public void AdjustToGameSpeed(float value)
		{
			Log.Info($"[M] Adjust to {value}");
			foreach (var source in ambientSources)
			{
				TweenPitch(value, source);
			}
		}

		void TweenPitch(float value, AudioSource source)
		{
			source
				.DOPitch(Sounds.ambientPitchCurve.Evaluate(value), Sounds.ambientPitchChangeSpeed / 1f)
				.SetEase(Sounds.ambientPitchChangeEase)
				.SetUpdate(true);
		}

		float GetCurrentAmbietnPitch()
		{
			return Sounds.ambientPitchCurve.Evaluate(MB.BlackboardService.GlobalTimeScale.Value);
		}

		/// <summary>
		/// The timer is disposed too, otherwise it would start the next track after the stop.
		/// </summary>
		public void StopMusic()
		{
			musicBlender.Stop();
			musicChangeRoutine?.Dispose();
			musicChangeRoutine = null;
		}

		public void StopAmbient()
		{
			ambientBlender.Stop();
			ambientChangeRoutine?.Dispose();
			ambientChangeRoutine = null;
		}

		void EditorSetUp()
		{
			this.EnsureArray(ambientSources, out ambientSources, "AmbientSources");
			this.EnsureArray(musicSources, out musicSources, "MusicSources");
		}
	}
}
