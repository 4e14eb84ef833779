/*
 * Abstract contract for recipe rewards: a subclass ties one recipe to one building model, adds or
 * removes it, and reports its grade and icon.
 */
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Effects.Recipes {
  public abstract class RecipeReward : Serviceable {
    public abstract RecipeGradeModel Grade { get; }
    public abstract BuildingModel AffectedBuilding { get; }

    public abstract void OnApply();
    public abstract void OnRemove();
    public abstract Sprite GetIcon();
    public abstract bool HasImpactOn(BuildingModel building);
  }
}
