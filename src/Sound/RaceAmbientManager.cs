namespace Rendania.Sound
{
	using Rendania.Model;
	using Rendania.Model.Sound;
	using UnityEngine;

	public class RaceAmbientManager : BaseAmbientSoundsManager
	{
		RaceModel race;

		/// <summary>
		/// Plays only while this race has at least one villager, and the ambient set is optional.
		/// </summary>
		protected override Vector2 Interval => MB.Sounds.racesAmbientSoundInterval;

		public void SetUp(RaceModel race)
		{
			this.race = race;
			SetUp();
		}

		protected override bool CanPlaySound()
		{
			return GameMB.VillagersService.GetRaceAmount(race.Name) > 0;
		}

		protected override SoundModel GetNextSound()
		{
			return race.ambientSounds?.GetSound();
		}
	}
}
