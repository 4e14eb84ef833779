/*
 * Configures the RelicsInProgress trigger with a 1–10 count and optional filters. Relic buildings
 * are tested against a dangerous-only flag and an optional label to decide impact. The hook is
 * always drawable and formats only the count.
 */
using System;
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class RelicsInProgressHook : HookLogic
    {
        [Range(1, 10)]
        public Int32 amount;
        public Boolean dangerousOnly;
        public LabelModel label;

        public override HookLogicType Type => HookLogicType.RelicsInProgress;
        protected override string FormatedDescription => TryFormat(description.Text, amount);
        protected override string GetDescriptionInfo => "{0} - amount";

        public override Boolean HasImpactOn(BuildingModel building)
        {
            // Filters run in order: non-relics fail, then non-dangerous relics when dangerousOnly
            // is set. A null label then accepts the rest. Otherwise the labels must be the same
            // reference.
            if (!(building is RelicModel relic)) return false;
            if (dangerousOnly && !relic.IsDangerous) return false;
            if (label == default) return true;
            return relic.label == label;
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
