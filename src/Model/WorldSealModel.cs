/*
 * Holds a world seal's data: display assets and prefab, range and minimum fragment counts with
 * separate values for ironman, bonus years per cycle, a rewards multiplier, a zoom-in sound, and
 * the difficulty and world generation models it uses.
 */
using Rendania.Model;
using Rendania.Model.Meta;
using Rendania.Model.Audio;
using Rendania.Model.Sound;
using Rendania.WorldMap;
using Rendania.WorldMap.Controllers;
using Rendania.WorldMap.Model;
using UnityEngine;

namespace Rendania.Model {
	[CreateAssetMenu(menuName = "Rendania/WorldMap/World Seal")]
	public class WorldSealModel : SO {
		public Sprite icon;
		public LocaText displayName;
		public WorldSeal prefab;

		public int range;
		public int rangeIronman;
		public int minFragmentsToStart;
		public int minFragmentsIronman;
		public int bonusYearsPerCycle;

		public float rewardsMultiplier = 0.1f;

		public SoundRef worldZoomInSound;

		public DifficultyModel difficulty;
		public WorldGenerationModel worldGenerationModel;
	}
}
