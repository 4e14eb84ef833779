/*
 * Decides, for one camp, whether any active recipe has a gatherable resource in range, and picks
 * such a recipe at random. Both public calls walk the camp's recipe states. Each produced good is
 * checked against the resource service's available resources, filtered by the camp mode.
 */
using System;
using Rendania.Buildings.UI;
using Rendania.Model;
using System.Collections.Generic;
using System.Linq;
using Rendania.Onboarding;
using Rendania.Services;
using Rendania.Services.World;
using Rendania.View;

namespace Rendania.Buildings {

	public class CampResourceFinder : Serviceable {

		readonly Camp camp;

		CampState State => camp.state;
		List<RecipeState> Recepies => State.recipes;
		CampMode Mode => camp.state.mode;

		public CampResourceFinder(Camp camp) {
			this.camp = camp;
		}

		public bool AnyResourceAvailable() {
			foreach (RecipeState recipe in Recepies) {
				if (recipe.active && HasResourcesNearby(camp.GetRecipeModel(recipe).RefGood)) {
					return true;
				}
			}
			return false;
		}

		public CampRecipeModel GetRandomPossibleRecipe() {
			// Starts at a random recipe index and wraps around, so each recipe is tried once. For
			// example, with 3 recipes and start 2, it checks 2, then 0, then 1. Throws when none
			// qualifies.
			int i = RNG.Int(0, Recepies.Count);
			for (int k = 0; k < Recepies.Count; k++) {
				CampRecipeModel recipe = camp.GetRecipeModel(Recepies[(k + i) % Recepies.Count]);
				if (Recepies[(k + i) % Recepies.Count].active && HasResourcesNearby(recipe.refGood.Name)) {
					return recipe;
				}
			}
			throw new Exception($"Cant find any resource for {camp}");
		}

		bool HasResourcesNearby(string producedGood, bool canBeGathered = true) {
			if (!ResourcesService.AvailableResources.ContainsKey(producedGood)) {
				return false;
			}
			foreach (Rendania.MapObjects.NaturalResource r in ResourcesService.AvailableResources[producedGood]) {
				if (canBeGathered && !r.CanBeGathered()) {
					continue;
				}
				// Modes filter in turn: the only-marked modes drop unmarked resources, the
				// no-glade modes drop glade edges, and OnlyMarkedGlades drops only glade edges
				// that are unmarked.
				if (IsOnlyMarkedMode() && !r.IsMarked()) {
					continue;
				}
				if (IsNoGladeMode() && r.State.isGladeEdge) {
					continue;
				}
				if (Mode == CampMode.OnlyMarkedGlades && r.State.isGladeEdge && !r.IsMarked()) {
					continue;
				}
				if (ResourcesService.InDistance(camp, r)) {
					return true;
				}
			}
			return false;
		}

		bool IsNoGladeMode() => Mode is CampMode.NoGlades or CampMode.NoGladesAndOnlyMarked;

		bool IsOnlyMarkedMode() => Mode is CampMode.OnlyMarked or CampMode.NoGladesAndOnlyMarked;

	}
}
