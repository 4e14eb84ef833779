/*
 * Formats an integer as a Roman numeral by recursion. Each call emits the largest symbol or
 * subtractive pair that fits and recurses on the remainder.
 */
using System;
using UnityEngine;

namespace Rendania.View
{
	public static class TextFormattingExtension
	{
		public static string ToRoman(this int number, bool isSupported = true) {
			// When isSupported is false, plain decimal text is returned with no range check.
			if (!isSupported) {
				return number.ToString();
			}

			// The valid range is 0 to 3999. Zero yields an empty string, which also ends the
			// recursion.
			if ((number < 0) || (number > 3999)) throw new ArgumentOutOfRangeException(string.Format("Can't format {0} to roman", number));
			if (number < 1) return string.Empty;
			// For example, 1994 emits M, then CM for 994, XC for 94 and IV for 4, giving MCMXCIV.
			if (number >= 1000) return "M" + ToRoman(number - 1000, isSupported);
			if (number >= 900) return "CM" + ToRoman(number - 900, isSupported);
			if (number >= 500) return "D" + ToRoman(number - 500, isSupported);
			if (number >= 400) return "CD" + ToRoman(number - 400, isSupported);
			if (number >= 100) return "C" + ToRoman(number - 100, isSupported);
			if (number >= 90) return "XC" + ToRoman(number - 90, isSupported);
			if (number >= 50) return "L" + ToRoman(number - 50, isSupported);
			if (number >= 40) return "XL" + ToRoman(number - 40, isSupported);
			if (number >= 10) return "X" + ToRoman(number - 10, isSupported);
			if (number >= 9) return "IX" + ToRoman(number - 9, isSupported);
			if (number >= 5) return "V" + ToRoman(number - 5, isSupported);
			if (number >= 4) return "IV" + ToRoman(number - 4, isSupported);
			if (number >= 1) return "I" + ToRoman(number - 1, isSupported);
			throw new ArgumentOutOfRangeException(string.Format("Can't format {0} to roman", number));
		}
	}
}
