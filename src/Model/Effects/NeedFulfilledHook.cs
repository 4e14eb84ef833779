/*
 * Links a need to the NeedFulfilled trigger together with a 1–100 count. Institutions report
 * impact only if they can serve that need. The hook is drawable only when at least one revealed
 * race has the need, so it is not offered for needs no visible race uses.
 */
using System;
using System.Linq;
using Rendania.Buildings;
using static Rendania.Services.Serviceable;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class NeedFulfilledHook : HookLogic
    {
        public NeedModel need;
        [Range(1, 100)]
        public Int32 amount;

        public override HookLogicType Type => HookLogicType.NeedFulfilled;
        protected override String FormatedDescription => TryFormat(description.Text, amount);
        protected override String GetDescriptionInfo => "{0} - amount";

        public override Boolean HasImpactOn(Buildings.BuildingModel building)
        {
            // The pattern match and CanServe short-circuit, so non-institutions never reach the
            // need check.
            return building is InstitutionModel institution && institution.CanServe(need);
        }

        public override Boolean CanBeDrawn()
        {
            return HasMatchingRace();
        }

        private Boolean HasMatchingRace()
        {
            // With no revealed races, Any returns false and the hook cannot be drawn.
            return RacesService.ReaveledRaces.Any(r => r.HasNeed(need));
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
