/*
 * Value type pairing a currency name with an amount. Every operator returns a new value, and
 * equality compares both name and amount.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Model {
	[System.Serializable]
	public struct MetaCurrency {
		public string name;
		public int amount;

		/// <summary>
		/// Sentinel returned for a missing currency. IsNone also matches any entry with this name.
		/// </summary>
		public static readonly MetaCurrency None = new("None", 0);

		public MetaCurrency(string name, int amount = 1) {
			this.name = name;
			this.amount = amount;
		}

		public MetaCurrency(KeyValuePair<string, int> currencyPair) : this(currencyPair.Key, currencyPair.Value) { }

		public MetaCurrency Clone() => new(name, amount);
		public MetaCurrency Clamp() => new(name, Mathf.Max(0, amount));
		/// <summary>
		/// Any amount of 0 or less counts as none, whatever the name.
		/// </summary>
		public bool IsNone() => amount <= 0 || name == None.name;
		public override string ToString() => $"[{name}:{amount}]";

		/// <summary>
		/// The product is rounded with Mathf.RoundToInt, which rounds halves to even: 5 × 0.5 = 2.5
		/// gives 2.
		/// </summary>
		public static MetaCurrency operator *(MetaCurrency currency, float multiplicator) => new(currency.name, Mathf.RoundToInt(currency.amount * multiplicator));
		/// <summary>
		/// Addition does not clamp, so adding a negative amount can go below zero. Subtraction
		/// clamps at 0, so 3 - 5 gives 0.
		/// </summary>
		public static MetaCurrency operator +(MetaCurrency currency, int amountToAdd) => new(currency.name, currency.amount + amountToAdd);
		public static MetaCurrency operator -(MetaCurrency currency, int amountToRemove) => new(currency.name, Mathf.Max(0, currency.amount - amountToRemove));
		public static bool operator ==(MetaCurrency c1, MetaCurrency c2) => c1.amount == c2.amount && c1.name == c2.name;
		public static bool operator !=(MetaCurrency c1, MetaCurrency c2) => c1.amount != c2.amount || c1.name != c2.name;

		public override bool Equals(object obj) {
			if (obj is MetaCurrency c && name == c.name) {
				return amount == c.amount;
			}

			return false;
		}

		/// <summary>
		/// Combines the name and amount hashes, matching the two fields that Equals compares.
		/// </summary>
		public override int GetHashCode() {
			var hashCode = 221287967;
			hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(name);
			return hashCode * -1521134295 + amount.GetHashCode();
		}
	}
}
