/*
 * Defines a world map modifier: an effect, mode flags, exclusions, rewards and distance ranges.
 * The ranges decide where the modifier can spawn and how heavily it is weighted there. Validation
 * reports ranges without a positive weight.
 */
using Rendania.Model.Meta;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Rendania.WorldMap;

namespace Rendania.Model {

	[CreateAssetMenu(menuName = "Rendania/WorldMap/Modifier")]
	public class ModifierModel : SO, IValidable {

		public bool inCustomMode = true;
		public bool isEarlyEffect;
		public bool isOnWorldMap = true;
		public bool isInIronman = true;
		public bool isInDemo = false;
		public EffectModel effect;
		public GameObject prefab;
		public ModifierModel[] toExclude;
		public BiomeModel[] excludeNearBiomes;

		public MetaCurrencyRef[] rewards;

		[SerializeField]
		ModifierRange[] ranges;

		/// <summary>
		/// Both ends of range are inclusive, from x to y.
		/// </summary>
		public class ModifierRange {
			public Vector2Int range;
			[Range(1, 1000)]
			public int weight;
		}

		/// <summary>
		/// The first matching range wins, and offset is added only on a match. With ranges [0,3]
		/// weight 5 and [4,8] weight 2, distance 4 with offset 1 gives 3. A distance outside every
		/// range gives 0.
		/// </summary>
		public int GetWeightForDistance(int distance, int offset) {
			foreach (var range in ranges) {
				if (InDistance(distance, range)) {
					return range.weight + offset;
				}
			}

			return 0;
		}

		bool InDistance(int distance, ModifierRange range) {
			return distance >= range.range.x && distance <= range.range.y;
		}

		/// <summary>
		/// The minimum and maximum read the first and last ranges, so they expect ranges sorted in
		/// ascending order. An empty array gives an inverted span from int.MaxValue to
		/// int.MinValue.
		/// </summary>
		public int GetMinDistance() {
			if (ranges.Length == 0) {
				return int.MaxValue;
			}

			return ranges[0].range.x;
		}

		public int GetMaxDistance() {
			if (ranges.Length == 0) {
				return int.MinValue;
			}

			return ranges.Last().range.y;
		}

		public bool CanSpawnInDistance(int distance) {
			return ranges.Any(r => InDistance(distance, r));
		}

		List<string> IValidable.GetProblems() {
			var problems = new List<string>();

			// Flags every range whose weight is not positive.
			if (ranges.Any(r => r.weight <= 0)) {
				problems.Add("Range has to greater than 0!");
			}

			return problems;
		}
	}
}
