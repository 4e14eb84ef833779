/*
 * Building perk that turns a production building into an automaton: applying it calls AddAutomaton
 * on the building. The description is the plain localized text whatever the building, and the perk
 * always counts as positive.
 */
using Service.Debug;
using System;
using UnityEngine;
using Rendania.Buildings;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Rendania/Buildings Perks/Automaton")]
    public class AutomatonBuildingPerkModel : BuildingPerkModel
    {
        public override bool IsPositive => true;

        protected override string GetFormatedDescription(Building building)
        {
            return description.Text;
        }

        protected override void OnApply(Building building)
        {
            // Only production buildings qualify; for any other building the call throws when
            // assertions are on and otherwise does nothing.
            if (building is ProductionBuilding productionBuilding)
            {
                ApplyTo(productionBuilding);
            }
            else if (DebugModes.Assertions)
            {
                throw new ArgumentException($"Can't apply {Name} (automaton) to a {building}");
            }
        }

        protected override void OnRemove(Building building)
        {
            // Same type rule as applying: non-production buildings throw only under assertions.
            if (building is ProductionBuilding productionBuilding)
            {
                RemoveFrom(productionBuilding);
            }
            else if (DebugModes.Assertions)
            {
                throw new ArgumentException($"Can't remove {Name} (automaton) to a {building}");
            }
        }
        
        private void ApplyTo(ProductionBuilding productionBuilding)
        {
            productionBuilding.AddAutomaton();
        }

        private void RemoveFrom(ProductionBuilding productionBuilding)
        {
        }

        /// <summary>
        /// This perk has no amount to show, so callers get null.
        /// </summary>
        public override string GetAmountText()
        {
            return null;
        }
    }
}
