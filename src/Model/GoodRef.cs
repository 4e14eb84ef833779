/*
 * Serializable references pair a GoodModel asset with an amount, in plain, chance-based and
 * weighted forms, and each converts to a Good value by the asset's name. The extension classes
 * turn reference arrays into Good arrays or lists and join display names. They also pick one good
 * per set by parallel index and merge goods by name, summing amounts.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Model {

	[Serializable]
	public class GoodRef {
		public int amount;
		public GoodModel good;

		public string Name => good.Name;
		public string DisplayName => good.displayName.Text;
		/// <summary>
		/// Icon and GetNameWithIcon use null-conditional access, so they return null when no good
		/// is assigned.
		/// </summary>
		public Sprite Icon => good?.icon;

		public Good ToGood() => new Good(good.Name, amount);
		public string ToIconString() => ToGood().ToIconString();
		public override string ToString() => ToGood().ToString();
		public string GetNameWithIcon() => good?.GetNameWithIcon();
	}

	[Serializable]
	public class GoodRefChance {
		public GoodModel good;
		public int amount;
		[Range(0, 1)]
		public float chance = 0.1f;

		public string Name => good.Name;
		public string DisplayName => good.displayName.Text;

		public Good ToGood() => new Good(good.Name, amount);
		public override string ToString() => ToGood().ToString();
		/// <summary>
		/// chance is a fraction from 0 to 1, unlike the percentage Chance used by drop tables.
		/// </summary>
		public bool Random() => RNG.Float() < chance;
	}

	[Serializable]
	public class GoodRefWeight : IWeightable<Good> {
		public GoodModel good;
		public int amount;
		[Range(1, 100)]
		public int weight = 1;

		public string Name => good.Name;
		public string DisplayName => good.displayName.Text;
		public int Weight => weight;
		/// <summary>
		/// Each read of Value builds a new Good from the asset name and amount.
		/// </summary>
		public Good Value => ToGood();

		public Good ToGood() => new Good(good.Name, amount);
		public override string ToString() => ToGood().ToString();
	}

	[Serializable]
	public class GoodsSet {
		public GoodRef[] goods;

	}

	public static class GoodsRefContainersExtension {

		public static Good[] ToGoods(this GoodRef[] goods) {
			return Array.ConvertAll(goods, g => g.ToGood());
		}

		public static List<Good> ToGoodsList(this GoodRef[] goods) {
			return goods.Select(g => g.ToGood()).ToList();
		}

		/// <summary>
		/// goods.Last() is evaluated once per element, so the sequence is enumerated again on each
		/// step.
		/// </summary>
		public static string ToDisplayNames(this IEnumerable<GoodModel> goods, string separator) {
			var sb = new StringBuilder();
			foreach (var good in goods) {
				sb.Append(good.displayName.Text);
				if (good != goods.Last()) {
					sb.Append(separator);
				}
			}
			return sb.ToString();
		}
	}

	public static class GoodsSetContainersExtension {

		/// <summary>
		/// sets and indexes run in parallel: indexes[i] picks the GoodRef within sets[i]. For
		/// example, indexes [1, 0] give sets[0].goods[1] and sets[1].goods[0]. The length check
		/// runs only when debug assertions are on.
		/// </summary>
		public static Good[] ToGoods(this GoodsSet[] sets, int[] indexes) {
			if (DebugModes.Assertions) {
				Assert.IsTrue(sets.Length == indexes.Length);
			}

			var goods = new Good[sets.Length];
			for (int i = 0; i < sets.Length; i++) {
				goods[i] = sets[i].goods[indexes[i]].ToGood();
			}

			return goods;
		}
	}

	public static class GoodsContainersExtension {

		/// <summary>
		/// Amounts are summed per name, and names whose total is 0 or less are dropped. For
		/// example, wood 3, wood -3 and stone 2 yield just stone 2.
		/// </summary>
		public static IEnumerable<Good> Unify(this IEnumerable<Good> goods) {
			var dict = new Dictionary<string, int>();
			foreach (var good in goods) {
				if (!dict.ContainsKey(good.name)) {
					dict[good.name] = 0;
				}
				dict[good.name] += good.amount;
			}

			// The dictionary is filled eagerly, but Where and Select are deferred, so each
			// enumeration of the result builds new Good objects.
			return dict
				.Where(pair => pair.Value > 0)
				.Select(pair => new Good(pair));
		}
	}
}
