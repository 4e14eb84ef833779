/*
 * Tags a class with a prefab path string. PrefabPath<T> reads the first such attribute, including
 * inherited ones, and throws when the type has none.
 */
using System;

namespace Rendania.View {
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class PrefabAttribute : Attribute {
		public readonly string Value;

		public PrefabAttribute(string value) {
			Value = value;
		}

		public static string PrefabPath<T>() {
			return ((PrefabAttribute)typeof(T).GetCustomAttributes(typeof(PrefabAttribute), true)[0]).Value;
		}
	}
}
