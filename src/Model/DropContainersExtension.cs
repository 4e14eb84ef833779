/*
 * Rolls drop tables where each entry gets its own percent-chance roll, so the returned list can
 * hold none, some or all of the values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Model {
	public static class DropContainersExtension {

		public static List<T> GetRandom<T>(this IDrop<T>[] table) => GetRandom<T, IDrop<T>>(table);

		public static List<T> GetRandom<T, U>(this IEnumerable<U> table) where U : IDrop<T> {
			var result = new List<T>();
			foreach (var element in table) {
				// Chance is read as a percentage, and Unity's float Range includes 100, so a
				// Chance of 100 always drops.
				if (UnityEngine.Random.Range(0f, 100f) <= element.Chance) {
					result.Add(element.Value);
				}
			}

			return result;
		}

		public static List<T> GetRandom<T, U>(this IEnumerable<U> table, Predicate<T> predicate) where U : IDrop<T> {
			var result = new List<T>();
			foreach (var element in table) {
				// The predicate is checked first, so entries it rejects use up no random roll.
				if (predicate(element.Value) && UnityEngine.Random.Range(0f, 100f) <= element.Chance) {
					result.Add(element.Value);
				}
			}

			return result;
		}
	}
}
