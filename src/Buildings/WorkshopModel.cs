/*
 * Describes a workshop type as a Unity asset: workplaces with allowed races, recipes, production
 * storage size, cyst count and an optional rainpunk setup. Its description text lists the produced
 * goods, taken from the asset's own recipes outside a running game and from the recipes service by
 * building name during play, plus the rainpunk water when present.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings {

[CreateAssetMenu(menuName = "Building/Workshop")]
public class WorkshopModel : UpgradableBuildingModel {

    private const string CategoryWorkshop = "Workshop";
    /// <summary>
    /// Null means no rainpunk; Water, GetEngineFor and GetRainpunkLevelsFor dereference it, so they
    /// need it set.
    /// </summary>
    [AllowedNull]
    public BuildingRainpunkModel rainpunk;
    public ProfessionModel profession;
    public WorkplaceModel[] workplaces;
    public int maxStorage = 4;
    public WorkshopRecipeModel[] recipes;
    public int cystsAmount = 3;

    public Workshop prefab;

    public override Building Prefab => prefab;
    public override ProfessionModel Profession => profession;
    public override bool IsProductionBuilding => true;
    public override bool HasProductionStorage => true;

    /// <summary>
    /// Workshop state sizes its worker and production slots by this array's length.
    /// </summary>
    public override int WorkplacesCount => workplaces.Length;

    public override string Description => GetFullDescription(false);
    public override string ListDescription => GetFullDescription(true);

    public WaterModel Water => rainpunk.water;

    string GetFullDescription(bool list) {
        if (rainpunk == null) {
            return GetText(description.key, GetProductionList(list));
        }

        return GetText(description.key, GetProductionList(list), rainpunk.water.GetNameWithIcon());
    }

    string GetProductionList(bool list) {
        if (!IsGameActive) return GetStaticProductionList(list);
        return GetRuntimeProductionList(list);
    }

    string GetStaticProductionList(bool list) {
        StringBuilder sb = new();
        for (int i = 0; i < recipes.Length; i++) {
            AppendProductionList(sb, recipes[i], recipes[i].producedGood, i, recipes.Length, list);
        }

        return sb.ToString();
    }

    /// <summary>
    /// The runtime list can differ from the asset's recipes array, since it comes from the recipes
    /// service by this building's name.
    /// </summary>
    string GetRuntimeProductionList(bool list) {
        StringBuilder sb = new();
        List<string> recipesModels = SO.RecipesService.GetRecipesFor(Name);
        for (int i = 0; i < recipesModels.Count; i++) {
            WorkshopRecipeModel recipeModel = SO.Settings.GetWorkshopRecipe(recipesModels[i]);
            AppendProductionList(sb, recipeModel, recipeModel.producedGood, i, recipesModels.Count, list);
        }

        return sb.ToString();
    }

    public override bool IsSourceOf(GoodModel good) => recipes.Any((r) => r.producedGood.good == good);

    /// <summary>
    /// First throws when no recipe produces the good, so IsSourceOf should hold before calling.
    /// </summary>
    public override RecipeGradeModel GetGradeOf(GoodModel good) => recipes.First((r) => r.producedGood.good == good).grade;

    public RainpunkEngineModel GetEngineFor(int endingeIndex) => rainpunk.engines[endingeIndex];

    public RainpunkEngineLevel[] GetRainpunkLevelsFor(int endingeIndex) => rainpunk.engines[endingeIndex].levels;

    public void AddWorkplace() {
        workplaces = workplaces.ForceAdd(WorkplaceModel.Create());
    }
}

[System.Serializable]
public class WorkplaceModel {
    public RaceModel[] allowedRaces;

    /// <summary>
    /// New workplaces allow every race listed in the editor settings.
    /// </summary>
    public static WorkplaceModel Create() => new() {
        allowedRaces = Settings.LoadEditorSettings(false).Races.ToArray()
    };
}
}
