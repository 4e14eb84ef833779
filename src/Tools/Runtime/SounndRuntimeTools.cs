/*
 * Console helpers that ask the music manager to play the biome's music or ambient track chosen for
 * the current season.
 */
using Rendania.Model;
using Rendania.Services;

namespace Rendania.Tools.Runtime
{
	public class SounndRuntimeTools : Serviceable
	{
		public static void PlayNextMusic() {
			SoundsManager.MusicManager.PlayMusic(Biome.music.GetMusicFor(CalendarService.Season));
		}

		public static void PlayNextAmbient() {
			SoundsManager.MusicManager.PlayAmbient(Biome.music.GetAmbientFor(CalendarService.Season));
		}
	}
}
