/*
 * Plays a background villager ambient sound at random intervals, but only while the village has at
 * least one villager.
 */
namespace Rendania.Sound
{
	using Rendania.Model.Sound;
	using UnityEngine;

	public class BackgroundVillagersAmbientManager : BaseAmbientSoundsManager
	{
		protected override Vector2 Interval => MB.Sounds.villagersAmbientSoundInterval;

		protected override bool CanPlaySound()
		{
			return GameMB.VillagersService.VillagerCount > 0;
		}

		protected override SoundModel GetNextSound()
		{
			// The ambient set is chosen by the current villager count, and a missing set yields
			// null, which the base class skips.
			return GameMB.Biome.music.GetVillagersAmbientFor(GameMB.VillagersService.VillagerCount)?.GetNext();
		}
	}
}
