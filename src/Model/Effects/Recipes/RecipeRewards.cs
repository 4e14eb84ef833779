/*
 * Provides concrete recipe rewards for farms, collectors, workshops, gatherer huts and mines.
 * OnApply adds the recipe to each existing building of the rewarded model that lacks it, then
 * registers the building and recipe pair with RecipesService. OnRemove strips every matching
 * recipe entry and then unregisters the pair. Farms, collectors, gatherer huts and mines work on
 * the saved state lists and match by model name. Workshops are applied through live building
 * objects, including entries in the constructions collection, but are removed through saved state.
 * HasImpactOn is true only for the rewarded building model.
 */
using Rendania.Buildings;
using System.Linq;
using UnityEngine;

namespace Rendania.Model.Effects.Recipes {
  public class FarmRecipeReward : RecipeReward {
    [SerializeField] FarmModel farm;
    [SerializeField] FarmRecipeModel recipe;

    public override RecipeGradeModel Grade => recipe.grade;
    public override BuildingModel AffectedBuilding => farm;

    /// <summary>
    /// Farms are matched by model name against saved state, and the Any check keeps a farm from
    /// getting a second entry for the same recipe if the effect is applied twice.
    /// </summary>
    public override void OnApply() {
      foreach (var building in StateService.Buildings.farms) {
        if (building.model == farm.Name
            && !building.recipes.Any(r => r.model == recipe.Name)) {
          building.recipes.Add(new RecipeState(recipe.Name));
        }
      }
      // This call runs even when no farm of this model exists yet.
      RecipesService.AddRecipe(farm.Name, recipe.Name);
    }

    public override void OnRemove() {
      foreach (var building in StateService.Buildings.farms) {
        if (building.model == farm.Name) {
          // RemoveAll drops every entry with this recipe name, duplicates included, and leaves
          // farms that lack it unchanged.
          building.recipes.RemoveAll(r => r.model == recipe.Name);
        }
      }
      RecipesService.RemoveRecipe(farm.Name, recipe.Name);
    }

    public override Sprite GetIcon() => recipe?.producedGood?.good?.icon;

    public override bool HasImpactOn(BuildingModel building) => building == farm;
  }

  public class CollectorRecipeReward : RecipeReward {
    [SerializeField] CollectorModel collector;
    [SerializeField] CollectorRecipeModel recipe;

    public override RecipeGradeModel Grade => recipe.grade;
    public override BuildingModel AffectedBuilding => collector;

    /// <summary>
    /// Follows the same flow as the farm reward, over collector state.
    /// </summary>
    public override void OnApply() {
      foreach (var building in StateService.Buildings.collectors) {
        if (building.model == collector.Name
            && !building.recipes.Any(r => r.model == recipe.Name)) {
          building.recipes.Add(new RecipeState(recipe.Name));
        }
      }
      RecipesService.AddRecipe(collector.Name, recipe.Name);
    }

    public override void OnRemove() {
      foreach (var building in StateService.Buildings.collectors) {
        if (building.model == collector.Name) {
          building.recipes.RemoveAll(r => r.model == recipe.Name);
        }
      }
      RecipesService.RemoveRecipe(collector.Name, recipe.Name);
    }

    public override Sprite GetIcon() => recipe?.producedGood?.good?.icon;

    public override bool HasImpactOn(BuildingModel building) => building == collector;
  }

  public class WorkshopRecipeReward : RecipeReward {
    [SerializeField] WorkshopModel workshop;
    [SerializeField] WorkshopRecipeModel recipe;

    public override RecipeGradeModel Grade => recipe.grade;
    public override BuildingModel AffectedBuilding => workshop;

    public override void OnApply() {
      // Live workshops are compared against the model object itself rather than its name, and
      // AddNewRecipe receives the recipe model instead of a new RecipeState.
      foreach (var building in BuildingsService.Workshops.Values) {
        if (building.model == workshop
            && !building.state.recipes.Any(r => r.model == recipe.Name)) {
          building.AddNewRecipe(recipe);
        }
      }
      // The constructions collection can hold other building types, so only entries that are
      // Workshops of this model and lack the recipe receive it.
      foreach (var building in BuildingsService.Constructions.Values) {
        if (building is Workshop w
            && w.model == workshop
            && !w.state.recipes.Any(r => r.model == recipe.Name)) {
          w.AddNewRecipe(recipe);
        }
      }
      RecipesService.AddRecipe(workshop.Name, recipe.Name);
    }

    public override void OnRemove() {
      // Removal works on saved workshop state matched by name, not on the live objects that
      // OnApply used.
      foreach (var building in StateService.Buildings.workshops) {
        if (building.model == workshop.Name) {
          building.recipes.RemoveAll(r => r.model == recipe.Name);
        }
      }
      RecipesService.RemoveRecipe(workshop.Name, recipe.Name);
    }

    public override Sprite GetIcon() => recipe?.producedGood?.good?.icon;

    public override bool HasImpactOn(BuildingModel building) => building == workshop;
  }

  public class GathererHutRecipeReward : RecipeReward {
    [SerializeField] GathererHutModel gathererHut;
    [SerializeField] GathererHutRecipeModel recipe;

    public override RecipeGradeModel Grade => recipe.grade;
    public override BuildingModel AffectedBuilding => gathererHut;

    public override void OnApply() {
      foreach (var building in StateService.Buildings.gathererHuts) {
        if (building.model == gathererHut.Name
            && !building.recipes.Any(r => r.model == recipe.Name)) {
          building.recipes.Add(new RecipeState(recipe.Name));
        }
      }
      RecipesService.AddRecipe(gathererHut.Name, recipe.Name);
    }

    public override void OnRemove() {
      foreach (var building in StateService.Buildings.gathererHuts) {
        if (building.model == gathererHut.Name) {
          building.recipes.RemoveAll(r => r.model == recipe.Name);
        }
      }
      RecipesService.RemoveRecipe(gathererHut.Name, recipe.Name);
    }

    /// <summary>
    /// Gatherer hut recipes take their icon from refGood rather than producedGood.
    /// </summary>
    public override Sprite GetIcon() => recipe?.refGood?.good?.icon;

    public override bool HasImpactOn(BuildingModel building) => building == gathererHut;
  }

  public class MineRecipeReward : RecipeReward {
    [SerializeField] MineModel mine;
    [SerializeField] MineRecipeModel recipe;

    public override RecipeGradeModel Grade => recipe.grade;
    public override BuildingModel AffectedBuilding => mine;

    public override void OnApply() {
      foreach (var building in StateService.Buildings.mines) {
        if (building.model == mine.Name
            && !building.recipes.Any(r => r.model == recipe.Name)) {
          building.recipes.Add(new RecipeState(recipe.Name));
        }
      }
      RecipesService.AddRecipe(mine.Name, recipe.Name);
    }

    public override void OnRemove() {
      foreach (var building in StateService.Buildings.mines) {
        if (building.model == mine.Name) {
          building.recipes.RemoveAll(r => r.model == recipe.Name);
        }
      }
      RecipesService.RemoveRecipe(mine.Name, recipe.Name);
    }

    public override Sprite GetIcon() => recipe?.producedGood?.good?.icon;

    public override bool HasImpactOn(BuildingModel building) => building == mine;
  }
}
