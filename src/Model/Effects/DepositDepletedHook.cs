/*
 * Configures the DepositDepleted trigger with a 1–100 count, formatted into {0} of the
 * description. It is always drawable. Only gatherer-hut models report impact. The extra
 * passDepositAsContext flag is plain data that none of the methods here read.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class DepositDepletedHook : HookLogic
    {
        [Range(1, 100)]
        public Int32 amount;
        public Boolean passDepositAsContext;

        public override HookLogicType Type => HookLogicType.DepositDepleted;
        protected override String FormatedDescription => TryFormat(description.Text, amount);
        protected override String GetDescriptionInfo => "{0} - amount";

        public override Boolean HasImpactOn(Buildings.BuildingModel building)
        {
            // Impact is decided by model type alone, so every gatherer hut matches regardless of
            // which deposit it works.
            return building is Buildings.GathererHutModel;
        }

        public override Boolean CanBeDrawn()
        {
            return true;
        }

        public override String GetAmountText()
        {
            return amount.ToString();
        }

        public override Int32 GetIntAmount()
        {
            return amount;
        }
    }
}
