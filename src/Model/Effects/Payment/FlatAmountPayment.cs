/*
 * Makes the amount to pay the fixed, configured amount.
 */
using System;

namespace Rendania.Model.Effects.Payment
{
    [Serializable]
    public class FlatAmountPayment : PaymentModel
    {
        public int amount;

        public override int CalculateAmountToPay() => amount;
    }
}
