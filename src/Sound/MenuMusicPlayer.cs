/*
 * Starts menu music and menu ambience once the controller is ready, and stops both when a scene
 * starts loading.
 */
namespace Rendania.Sound
{
	using UniRx;
	using UnityEngine;

	public class MenuMusicPlayer : GameMB
	{
		MusicManager MusicManager => MB.SoundsManager.MusicManager;

		void Start()
		{
			CallWhenControllerReady(SetUp);

			MB.Controller
				.OnSceneLoadingStarted
				.Subscribe(Disable)
				.AddTo(this);
		}

		void SetUp()
		{
			MusicManager.PlayMusic(MB.Sounds.MenuMusic);
			MusicManager.PlayAmbient(MB.Sounds.MenuAmbient);
			// Speed 1 sets the ambient pitch to the curve's value at normal speed.
			MusicManager.AdjustToGameSpeed(1);

			PlayMenuSound();
		}

		void PlayMenuSound()
		{
			MB.SoundsManager.PlaySoundEffect(MB.Sounds.MenuStart);
		}

		/// <summary>
		/// The scene index is ignored.
		/// </summary>
		void Disable(int idx)
		{
			MusicManager.StopMusic();
			MusicManager.StopAmbient();
		}
	}
}
