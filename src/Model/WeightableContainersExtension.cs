/*
 * Picks weighted random entries. Each pick sums the eligible weights, rolls a number in [0, total)
 * and walks the list, subtracting each weight until the roll falls inside one. The variants differ
 * in which entries count: all of them, those not excluded, or those passing a predicate. The list
 * variant repeats the predicate draw while excluding values already chosen.
 */
using System;
using System.Collections.Generic;

namespace Rendania.Model {

	public static class WeightableContainersExtension {

		/// <summary>
		/// Shared default source, used when no rng is passed. Passing a seeded Random makes the
		/// draws repeatable.
		/// </summary>
		private static Random internalRng = new Random();

		public static T GetWeightedRandom<T>(this IWeightable<T>[] weights, Random rng = null) => GetWeightedRandom<T, IWeightable<T>>(weights, rng);

		public static T GetWeightedRandomOrDefault<T>(this IWeightable<T>[] weights, Predicate<T> predicate, Random rng = null) => GetWeightedRandomOrDefault<T, IWeightable<T>>(weights, predicate, rng);

		public static List<T> GetWeightedList<T>(this IWeightable<T>[] weights, int amount, Predicate<T> predicate, Random rng = null) => GetWeightedList<T, IWeightable<T>>(weights, amount, predicate, rng);

		/// <summary>
		/// With A:2 and B:3 the total is 5 and the roll is 0 to 4. Rolls 0–1 give A. A roll of 3
		/// fails A (3 &lt; 2 is false), drops to 1 and falls inside B.
		/// </summary>
		public static T GetWeightedRandom<T, U>(this IList<U> weights, Random rng = null) where U : IWeightable<T> {
			if (weights.Count == 0) {
				return default;
			}

			rng ??= internalRng;
			int totalSum = SumSlotsWeight<T, U>(weights);

			// Next's upper bound is exclusive. If every weight is 0, the roll is 0, no entry
			// matches and the exception is thrown.
			int randomRange = rng.Next(0, totalSum);
			for (int i = 0; i < weights.Count; i++) {
				if (randomRange < weights[i].Weight) {
					return weights[i].Value;
				}

				randomRange -= weights[i].Weight;
			}

			throw new Exception("Can't find any object with those weights!");
		}

		static int SumSlotsWeight<T, U>(IList<U> weights) where U : IWeightable<T> {
			int sum = 0;
			for (int i = 0; i < weights.Count; i++) {
				sum += weights[i].Weight;
			}
			return sum;
		}

		/// <summary>
		/// The sum and the walk must skip the same excluded values, or the roll would land outside
		/// the allowed entries. If all entries are excluded, the total is 0 and the exception is
		/// thrown.
		/// </summary>
		public static T GetWeightedRandom<T, U>(this IList<U> weights, IList<T> toExclude, Random rng = null) where U : IWeightable<T> {
			if (weights.Count == 0) {
				return default;
			}

			rng ??= internalRng;
			int totalSum = SumSlotsWeight<T, U>(weights, toExclude);

			// The roll is in [0, total) over the allowed entries, as in the plain overload.
			int randomRange = rng.Next(0, totalSum);
			for (int i = 0; i < weights.Count; i++) {
				if (toExclude.Contains(weights[i].Value)) {
					continue;
				}

				if (randomRange < weights[i].Weight) {
					return weights[i].Value;
				}
				randomRange -= weights[i].Weight;
			}

			throw new Exception("Can't find any object with those weights!");
		}

		static int SumSlotsWeight<T, U>(IList<U> weights, IList<T> toExclude) where U : IWeightable<T> {
			int sum = 0;
			for (int i = 0; i < weights.Count; i++) {
				if (toExclude.Contains(weights[i].Value)) {
					continue;
				}

				sum += weights[i].Weight;
			}
			return sum;
		}

		public static TResult GetWeightedRandomOrDefault<TResult, TWeightable>(
			this IList<TWeightable> weights,
			Predicate<TResult> predicate,
			Random rng = null
		) where TWeightable : IWeightable<TResult> {

			if (weights.Count == 0) {
				return default;
			}

			rng ??= internalRng;
			// The predicate is called again in the walk, so it must give the same answer in both
			// passes for the roll to line up with the allowed entries.
			int totalSum = SumSlotsWeight(weights, predicate);

			// The same [0, total) roll as the exclusion overload; it returns default when nothing passes.
			int randomRange = rng.Next(0, totalSum);
			for (int i = 0; i < weights.Count; i++) {
				if (!predicate(weights[i].Value)) {
					continue;
				}

				if (randomRange < weights[i].Weight) {
					return weights[i].Value;
				}
				randomRange -= weights[i].Weight;
			}

			return default;
		}

		static int SumSlotsWeight<T, U>(IList<U> weights, Predicate<T> predicate) where U : IWeightable<T> {
			int sum = 0;
			for (int i = 0; i < weights.Count; i++) {
				if (!predicate(weights[i].Value)) {
					continue;
				}

				sum += weights[i].Weight;
			}
			return sum;
		}

		/// <summary>
		/// Each round runs a predicate draw that also rejects values already chosen, so results are
		/// distinct. For reference types a null draw is skipped, so the list can be shorter than
		/// amount.
		/// </summary>
		public static List<TResult> GetWeightedList<TResult, TWeightable>(
			this IList<TWeightable> weights,
			int amount,
			Predicate<TResult> predicate,
			Random rng = null
		) where TWeightable : IWeightable<TResult> {

			var ret = new List<TResult>();
			for (int i = 0; i < amount; i++) {
				TResult result = weights.GetWeightedRandomOrDefault<TResult, TWeightable>(x => predicate(x) && !ret.Contains(x), rng);
				if (result is not null) {
					ret.Add(result);
				}
			}
			return ret;
		}
	}
}
