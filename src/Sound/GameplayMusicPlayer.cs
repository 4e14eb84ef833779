/*
 * Drives gameplay music and ambience once the game is ready, and stops both when a scene starts
 * loading. After setup it swaps tracks on every season change.
 */
namespace Rendania.Sound
{
	using Cysharp.Threading.Tasks;
	using Rendania.Model;
	using UniRx;
	using UnityEngine;

	public class GameplayMusicPlayer : GameMB
	{
		MusicManager MusicManager => MB.SoundsManager.MusicManager;

		void Start()
		{
			CallWhenGameReady(SetUp);

			MB.Controller
				.OnSceneLoadingStarted
				.Subscribe(Disable)
				.AddTo(this);
		}

		void SetUp()
		{
			// A new game starts ambient pitch at speed 0. A loaded game uses the current time
			// scale and applies the saved season at once.
			if (!GameController.WasLoaded)
			{
				SetUpInitialPlayer();
				return;
			}
			RestorePlayer();
		}

		void SetUpInitialPlayer()
		{
			MusicManager.AdjustToGameSpeed(0);
			PrepareForSeassonChanges();
			PlayGameStartSound();
		}

		void RestorePlayer()
		{
			MusicManager.AdjustToGameSpeed(TimeScaleService.Scale.Value);
			PrepareForSeassonChanges();
			PlayGameStartSound();
			AdjustToSeason(CalendarService.Season);
		}

		void PrepareForSeassonChanges()
		{
			CalendarService
				.OnSeasonChanged
				.Subscribe(AdjustToSeason)
				.AddTo(this);
		}

		void AdjustToSeason(Season season)
		{
			AdjustToSeasonAsync(season).Forget();
		}

		/// <summary>
		/// Cancelled if this object is destroyed. The season ambient starts immediately and the
		/// music is stopped; the season music begins only after the configured delay.
		/// </summary>
		async UniTaskVoid AdjustToSeasonAsync(Season season)
		{
			await Tasks.WaitUntil(() => GameServices.Loaded, GetDestroyToken());
			MusicManager.PlayAmbient(Biome.music.GetAmbientFor(season));
			MusicManager.StopMusic();
			await Tasks.DelaySec(MB.Sounds.seasonChangeMusicDelay, GetDestroyToken());
			MusicManager.PlayMusic(Biome.music.GetMusicFor(season));
		}

		/// <summary>
		/// The scene index is ignored; any scene load silences both channels.
		/// </summary>
		void Disable(int idx)
		{
			MusicManager.StopMusic();
			MusicManager.StopAmbient();
		}

		void PlayGameStartSound()
		{
			MB.SoundsManager.PlaySoundEffect(MB.Sounds.GameStart);
		}
	}
}
