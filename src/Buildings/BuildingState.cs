/*
 * Holds the saved runtime state of production buildings and workshops. WorkshopState's constructor
 * sizes its per-workplace arrays from the model and sets up storages, engines, blight and the
 * recipe list. WorkshopRecipeState builds one IngredientState per possible good for each
 * ingredient set of its recipe, each with an allow flag. The Workshop component reads and changes
 * these objects directly, and Json.NET rebuilds them from save data through the parameterless
 * constructors.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.WorldMap;
using Newtonsoft.Json;

namespace Rendania.Buildings {

/// <summary>
/// State of the productionBuilding
/// </summary>
public class ProductionBuildingState : UpgradableBuildingState {
    /// <summary>
    /// Number of active automatons in construction
    /// </summary>
    public int automatons = 0;
    /// <summary>
    /// Id of mechanical carts
    /// </summary>
    public List<int> carts = new List<int>();

    public ProductionBuildingState() { }

    public ProductionBuildingState(
        UpgradableBuildingModel model,
        int id,
        int rotation,
        Good[] requiredGoods
    ) : base(model, id, rotation, requiredGoods) { }
}

/// <summary>
/// State of the workshop
/// </summary>
public class WorkshopState : ProductionBuildingState {
    /// <summary>
    /// One worker id per workplace slot, matched by index with production; Workshop treats ids of
    /// zero or below as empty slots.
    /// </summary>
    public int[] workers;
    public bool rainpunkUnlocked = false;
    public float waterLeft = 0;
    public int waterUsed = 0;
    public RainpunkEngineState[] engines;
    public BlightState blight;
    public WorkshopProductionState[] production;
    public GoodsCollection ingredientsStorage;
    public BuildingGoodsCollection productionStorage;
    public List<WorkshopRecipeState> recipes;

    /// <summary>
    /// Json.NET uses this constructor when loading, so fields come from save data instead of being
    /// rebuilt from a model.
    /// </summary>
    [JsonConstructor]
    WorkshopState() { }

    public WorkshopState(
        WorkshopModel model,
        List<WorkshopRecipeState> initialRecipes,
        int id,
        int rotation,
        Good[] requiredGoods
    ) : base(model, id, rotation, requiredGoods) {
        // Both arrays get one entry per workplace, so one slot index addresses both the worker and
        // its production; a null production entry means that slot is idle.
        this.production = new WorkshopProductionState[model.workplaces.Length];
        this.workers = new int[model.workplaces.Length];
        this.ingredientsStorage = new GoodsCollection();
        this.productionStorage = new BuildingGoodsCollection();
        this.engines = CreateEnginesState(model.rainpunk);
        this.recipes = initialRecipes;
        this.blight = CreateBlightState(model.cystsAmount, id);
    }
}

public class RainpunkEngineState {
    public int index = 0;
    public int prevLevel = 0;
    public int level = 0;
    public int requestedLevel = 0;
}

public class BlightState {
    public int building = 0;
    public int activeCysts = 0;
    public CystState[] cysts;
}

public class CystState {
    public int fighter = 0;
    public bool active = false;
}

public class WorkshopRecipeState : RecipeState {
    /// <summary>
    /// Zero means no limit; otherwise Workshop stops picking the recipe once the main storage plus
    /// its own production storage hold at least this much of the product.
    /// </summary>
    public int limit;
    public bool isLimitLocal = false;

    public string productName;
    /// <summary>
    /// For each ingredient set, the index of the option picked last, so Workshop can rotate to the
    /// next option of the same priority.
    /// </summary>
    public int[] lastIngredientsUsed;
    public IngredientState[][] ingredients;

    public WorkshopRecipeState() { }

    public WorkshopRecipeState(
        WorkshopRecipeModel model,
        int limit,
        bool firstIngredientEnabled,
        bool secondaryIngredientsEnabled,
        bool allRecipesEnabled
    ) {
        this.model = model.Name;
        this.limit = limit;
        this.productName = model.producedGood.Name;
        this.lastIngredientsUsed = new int[model.requiredGoods.Length];
        this.ingredients = CreateAlIngredients(model, firstIngredientEnabled, secondaryIngredientsEnabled);
        this.active = allRecipesEnabled;
    }

    static IngredientState[][] CreateAlIngredients(WorkshopRecipeModel model, bool firstIngredientEnabled, bool secondaryIngredientsEnabled) {
        IngredientState[][] arr = new IngredientState[model.requiredGoods.Length][];
        for (int i = 0; i < model.requiredGoods.Length; i++) {
            arr[i] = CreateIngredientStateFor(model.requiredGoods[i].goods, firstIngredientEnabled, secondaryIngredientsEnabled);
        }

        return arr;
    }

    static IngredientState[] CreateIngredientStateFor(GoodRef[] goods, bool firstIngredientEnabled, bool secondaryIngredientsEnabled) {
        IngredientState[] set = goods.Select((g) => new IngredientState {
            good = g.ToGood(),
            allowed = secondaryIngredientsEnabled,
        }).ToArray();
        // The first option follows its own flag, but a set with a single option is always allowed;
        // e.g. three options with the first disabled and secondary enabled give allowed = false,
        // true, true. Every set must hold at least one good.
        set[0].allowed = firstIngredientEnabled || set.Length == 1;
        return set;
    }
}

public class IngredientState {
    public Good good;
    public int priority;
    public bool allowed;
}

public class WorkshopProductionState : ProductionState {
    public Good product;
    public List<Good> ingredients;

    public override string ToString() {
        return $"recipe {product}";
    }
}
}
