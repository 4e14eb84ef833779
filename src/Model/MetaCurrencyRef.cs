/*
 * Serializable reference pairing a meta currency asset with an amount, which can also act as a
 * text argument source.
 */
using System;
using UnityEngine;

namespace Rendania.Model {

	[Serializable]
	public class MetaCurrencyRef : ITextArgSource {
		public MetaCurrencyModel currency;
		public int amount;

		public string Name => currency.Name;
		public string DisplayName => currency.DisplayName;

		/// <summary>
		/// A missing currency gives MetaCurrency.None instead of throwing.
		/// </summary>
		public MetaCurrency ToCurrency() {
			if (currency == null) {
				return MetaCurrency.None;
			}
			return new MetaCurrency(currency.Name, amount);
		}

		/// <summary>
		/// A negative amount becomes positive: -5 gives 5.
		/// </summary>
		public MetaCurrency ToCurrencyAbs() {
			if (currency == null) {
				return MetaCurrency.None;
			}
			return new MetaCurrency(currency.Name, Mathf.Abs(amount));
		}

		public override string ToString() => ToCurrency().ToString();

		string ITextArgSource.GetAmountText() => amount.ToString();
		/// <summary>
		/// The "0;0" format shows negative numbers without a sign, so -5 prints "5".
		/// </summary>
		string ITextArgSource.GetRawAmountText() => $"{amount:0;0}";
		string ITextArgSource.GetDescription() => $"{amount} {currency.good.GetNameWithIcon()}";
		string ITextArgSource.GetDynamicText(int index) => null;
	}
}
