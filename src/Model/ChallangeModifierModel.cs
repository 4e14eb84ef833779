/*
 * Holds a challenge modifier: an effect with flags, modifiers it excludes, biomes it is barred on
 * and an optional required race. Its preview text and icon come from the effect, and both are null
 * when no effect is set.
 */
using Rendania.Model.Meta;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Model {

	[CreateAssetMenu(menuName = "Rendania/Challange Modifier")]
	public class ChallangeModifierModel : SO {

		public bool inCustomMode = true;
		public bool isEarlyEffect;
		public EffectModel effect;
		public ChallangeModifierModel[] toExclude;
		public BiomeModel[] excludeOnBiomes;

		[AllowedNull]
		public RaceModel requiredRace;

		public string Preview => effect?.Description;
		public Sprite Icon => effect?.GetIcon();
	}
}
