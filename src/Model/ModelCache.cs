/*
 * Looks up models by name through a dictionary that is built lazily on the first call.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Services;
using Rendania.WorldMap;
using UnityEngine;
using UnityEngine.Assertions;
using Rendania.Model.Meta;

namespace Rendania.Model {
	public class ModelCache<T> where T : SO {

		Dictionary<string, T> cache;

		public T Get(T[] arr, string name) {
			EnsureCache(arr);
			if (DebugModes.Assertions) {
				// The check runs only when debug assertions are on. Without it, a missing name
				// throws from the dictionary indexer.
				Assert.IsTrue(Contains(arr, name), $"Can't find {typeof(T).Name} {name}");
			}

			return cache[name];
		}

		public bool Contains(T[] arr, string name) {
			EnsureCache(arr);
			return cache.ContainsKey(name);
		}

		/// <summary>
		/// The cache is built once from the first array passed, and later arrays are ignored.
		/// ToDictionary throws if two models share a Name.
		/// </summary>
		void EnsureCache(T[] arr) {
			if (cache == null) {
				cache = arr.ToDictionary(m => m.Name, m => m);
			}
		}
	}
}
