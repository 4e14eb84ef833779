/*
 * Picks recipes for a gatherer hut by reading its live recipe states. A recipe qualifies only if
 * it is active and the hut has a gatherable deposit for its good within range.
 */
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Services;
using System.Collections.Generic;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
    public class GathererHutResourceFinder : Serviceable
    {
        private readonly GathererHut hut;
        private List<RecipeState> Recepies => hut.state.recipes;

        public GathererHutResourceFinder(GathererHut hut) => this.hut = hut;

        public bool AnyResourceAvailable()
        {
            foreach (var recipe in Recepies)
                if (recipe.active && IsResourceAvailableFor(hut.GetRecipeModel(recipe)))
                    return true;

            return false;
        }

        private bool IsResourceAvailableFor(GathererHutRecipeModel recip) 
            => hut.HasFullDepositWithNearby(recip);

        /// <summary>
        /// The highest prio wins. On equal prio the smaller lastPicked wins, and an exact tie goes
        /// to the later index. Example: prios 1, 2, 2 with lastPicked 0, 8, 3 give index 2. Returns
        /// -1 when nothing qualifies.
        /// </summary>
        public int GetNextRecipeIndex()
        {
            var index = -1;
            var maxPrio = -1;
            float lastPicked = int.MaxValue;
            for (var i = 0; i < Recepies.Count; i++)
            {
                var recipe = Recepies[i];
                if (recipe.active && IsResourceAvailableFor(hut.GetRecipeModel(recipe)) && recipe.prio >= maxPrio)
                {
                    if (recipe.prio == maxPrio && recipe.lastPicked > lastPicked) continue;

                    index = i;
                    maxPrio = recipe.prio;
                    lastPicked = recipe.lastPicked;
                }
            }


            if (DebugModes.Assertions) Assert.IsTrue(index >= 0, $"Trying to create production in {this} but there is not enough goods for anything!");
            return index;
        }
    }
}
