/*
 * Configures the NeedSatisfiedByList trigger with a 1–500 count and a set of needs. An institution
 * counts as affected if it can serve any one listed need. The hook is always drawable, and only
 * the count appears in the description.
 */
using System;
using System.Linq;
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class NeedSatisfiedByListHook : HookLogic
    {
        [Range(1, 500)]
        public Int32 amount;

        public NeedModel[] needs;

        public override HookLogicType Type => HookLogicType.NeedSatisfiedByList;
        protected override String FormatedDescription => TryFormat(description.Text, amount);
        protected override String GetDescriptionInfo => "{0} - amount";

        public override Boolean HasImpactOn(Buildings.BuildingModel building)
        {
            // CanServe is passed as a method group to Any. An empty array yields false for every
            // institution.
            return building is InstitutionModel institution && needs.Any(institution.CanServe);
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
