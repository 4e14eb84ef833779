/*
 * A value type pairing a good name with an amount, used as the unit of goods arithmetic. Operators
 * build new values rather than changing the operand. Subtraction and Clamp floor at zero, but
 * addition and multiplication do not. Equality and hashing both use the name and the amount, so
 * two goods with the same name but different amounts are unequal.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Rendania.Model
{
    [Serializable]
    public struct Good
    {
        /// <summary>
        /// The sentinel uses a null name and amount -1.
        /// </summary>
        public static readonly Good None = new Good (null, -1);

        public string name;
        public int amount;

        public Good (string name, int amount = 1)
        {
            this.name = name;
            this.amount = amount;
        }

        public Good (KeyValuePair<string, int> goodPair) : this (goodPair.Key, goodPair.Value)
        {
        }

        public Good Clone () => new Good (name, amount);

        public Good Clamp () => new Good (name, Mathf.Max (0, amount));

        /// <summary>
        /// amount is tested first, so None (amount -1) returns true without reaching the name
        /// check.
        /// </summary>
        public bool IsNone () => amount < 0 || name.IsNone ();

        public override string ToString ()
        {
            return $"[{name}:{amount}]";
        }

        /// <summary>
        /// The scaled amount is rounded back to an int by RoundToIntMath.
        /// </summary>
        public static Good operator * (Good good, float multiplicator) =>
            new Good (good.name, (good.amount * multiplicator).RoundToIntMath ());

        public static Good operator * (Good good, int multiplicator)
        {
            // A multiplier of 1 returns the operand unchanged.
            if (multiplicator == 1)
                return good;
            return new Good (good.name, good.amount * multiplicator);
        }

        public static Good operator + (Good good, int amountToAdd) => new Good (good.name, good.amount + amountToAdd);

        /// <summary>
        /// Floors at zero: 3 minus 5 gives 0, not -2.
        /// </summary>
        public static Good operator - (Good good, int amountToRemove) =>
            new Good (good.name, Mathf.Max (0, good.amount - amountToRemove));

        public static bool operator == (Good g1, Good g2) => g1.amount == g2.amount && g1.name == g2.name;

        public static bool operator != (Good g1, Good g2) => g1.amount != g2.amount || g1.name != g2.name;

        public override bool Equals (object obj) =>
            obj is Good good2 && name == good2.name && amount == good2.amount;

        /// <summary>
        /// The sprite name is the lowercased good name.
        /// </summary>
        public string ToIconString () => $"{amount} <sprite name={name.ToLowerInvariant ()}>";

        public string ToIconNameString (Settings settings) =>
            $"{amount} {settings.GetGood(name).GetNameWithIcon()}";

        public override int GetHashCode ()
        {
            // Mixes the name and the amount, matching the fields Equals compares.
            var hashCode = 221287967;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode (name);
            hashCode = hashCode * -1521134295 + amount.GetHashCode ();
            return hashCode;
        }
    }
}
