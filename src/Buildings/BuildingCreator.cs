/*
 * Creates a live scene instance of a building from its model. CreateBuilding tests the model
 * against each concrete model type in turn and uses the first branch that matches. That branch
 * instantiates the model's prefab and builds the matching state object with a fresh unique id, the
 * requested rotation and the construction cost. It then passes the model and the state to the
 * instance's SetUp. Some states also get initial recipes from RecipesService, or a value read at
 * creation time such as a camp mode, a client preference or the biome difficulty index.
 * CreateCompletedBuilding wraps this for buildings that appear already finished at a given field.
 */
using Rendania.Model;
using Rendania.Services;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
  public class BuildingCreator : Serviceable
  {
    /// <summary>
    /// The grid field and its world position are written to the state before MakeBuildingCompleted
    /// runs, so the building is already located when it is completed.
    /// </summary>
    public Building CreateCompletedBuilding(BuildingModel model, Vector2Int field, int rotation = 0)
    {
      // The rotation is passed straight into the new state. Field and position stay at their state
      // defaults until set below.
      Building building = CreateBuilding(model, rotation);
      building.BuildingState.field = field;
      building.BuildingState.position = field.ToWorld();

      building.MakeBuildingCompleted();
      return building;
    }

    public Building CreateBuilding(BuildingModel model, int rotation = 0)
    {
      // The assertion runs only in debug assertion mode. Otherwise a null model fails every type
      // test below and ends at the exception at the bottom.
      if (DebugModes.Assertions)
      {
        Assert.IsNotNull(model);
      }

      // These are pattern tests in sequence, so the first match wins: a model class deriving from
      // a type tested earlier would be built as that earlier type.
      if (model is HouseModel houseModel)
      {
        var house = Instantiate(houseModel.prefab);
        // Each GetId call draws a new id from StateService, so every building created here uses
        // one. That includes the temporary copies BuildingMover makes.
        var state = new HouseState(houseModel, GetId(), rotation, GetGoods(model));
        house.SetUp(houseModel, state);

        return house;
      }

      if (model is FarmModel farmModel)
      {
        var farm = Instantiate(farmModel.prefab);
        // Farm, mine, gatherer hut, camp and collector recipes are looked up by the model's Name.
        // Workshop and blight post recipes are built from the model object itself.
        var state = new FarmState(farmModel, RecipesService.CreateInitialRecipes(model.Name), GetId(), rotation, GetGoods(model));
        farm.SetUp(farmModel, state);

        return farm;
      }

      if (model is FarmfieldModel farmfieldModel)
      {
        var farmfield = Instantiate(farmfieldModel.prefab);
        var state = new FarmfieldState(farmfieldModel, GetId(), rotation, GetGoods(model));
        farmfield.SetUp(farmfieldModel, state);

        return farmfield;
      }

      if (model is WorkshopModel workshopModel)
      {
        var workshop = Instantiate(workshopModel.prefab);
        var state = new WorkshopState(workshopModel, RecipesService.CreateIntialWorkshopRecipes(workshopModel), GetId(), rotation, GetGoods(model));
        workshop.SetUp(workshopModel, state);

        return workshop;
      }

      if (model is MineModel mineModel)
      {
        var mine = Instantiate(mineModel.prefab);
        var state = new MineState(mineModel, RecipesService.CreateInitialRecipes(model.Name), GetId(), rotation, GetGoods(model));
        mine.SetUp(mineModel, state);

        return mine;
      }

      if (model is HearthModel hearthModel)
      {
        var hearth = Instantiate(hearthModel.prefab);
        // The hearth's stop-sacrifice setting is read from client preferences once, when the
        // building is created.
        var state = new HearthState(hearthModel, GetId(), rotation, GetGoods(model), ClientPrefsService.StopSacrificeAfterStormDefault.Value);
        hearth.SetUp(hearthModel, state);

        return hearth;
      }

      if (model is RoadModel roadModel)
      {
        var road = Instantiate(roadModel.prefab);
        var state = new RoadState(roadModel, GetId(), rotation, GetGoods(model));
        road.SetUp(roadModel, state);

        return road;
      }

      if (model is GathererHutModel hutModel)
      {
        var hut = Instantiate(hutModel.prefab);
        var state = new GathererHutState(hutModel, RecipesService.CreateInitialRecipes(model.Name), GetId(), rotation, GetGoods(model));
        hut.SetUp(hutModel, state);

        return hut;
      }

      if (model is CampModel campModel)
      {
        var camp = Instantiate(campModel.prefab);
        // The camp's starting mode comes from GetDefaultCampMode, so it depends on the tutorial
        // state at creation time.
        var state = new CampState(campModel, RecipesService.CreateInitialRecipes(model.Name), GetId(), rotation, GetGoods(model), GetDefaultCampMode());
        camp.SetUp(campModel, state);

        return camp;
      }

      if (model is DecorationModel decorationModel)
      {
        var decoration = Instantiate(decorationModel.prefab);
        var state = new DecorationState(decorationModel, GetId(), rotation, GetGoods(model));
        decoration.SetUp(decorationModel, state);

        return decoration;
      }

      if (model is InstitutionModel institutionModel)
      {
        var institution = Instantiate(institutionModel.prefab);
        var state = new InstitutionState(institutionModel, GetId(), rotation, GetGoods(model));
        institution.SetUp(institutionModel, state);

        return institution;
      }

      if (model is TradingPostModel tradingPostModel)
      {
        var tradingPost = Instantiate(tradingPostModel.prefab);
        var state = new TradingPostState(tradingPostModel, GetId(), rotation, GetGoods(model));
        tradingPost.SetUp(tradingPostModel, state);

        return tradingPost;
      }

      if (model is CollectorModel collectorModel)
      {
        var hut = Instantiate(collectorModel.prefab);
        var state = new CollectorState(collectorModel, RecipesService.CreateInitialRecipes(model.Name), GetId(), rotation, GetGoods(model));
        hut.SetUp(collectorModel, state);

        return hut;
      }

      if (model is RelicModel relicModel)
      {
        var relic = Instantiate(relicModel.prefab);
        // The relic state receives the biome difficulty index current at creation.
        var state = new RelicState(relicModel, GetId(), rotation, GetGoods(model), BiomeService.DifficultyIndex);
        relic.SetUp(relicModel, state);

        return relic;
      }

      if (model is StorageModel storageModel)
      {
        var storage = Instantiate(storageModel.prefab);
        var state = new StorageState(storageModel, GetId(), rotation, GetGoods(model));
        storage.SetUp(storageModel, state);

        return storage;
      }

      if (model is AltarModel altarModel)
      {
        var altar = Instantiate(altarModel.prefab);
        var state = new AltarState(altarModel, GetId(), rotation, GetGoods(model));
        altar.SetUp(altarModel, state);

        return altar;
      }

      if (model is ShrineModel shrineModel)
      {
        var shrine = Instantiate(shrineModel.prefab);
        var state = new ShrineState(shrineModel, GetId(), rotation, GetGoods(model));
        shrine.SetUp(shrineModel, state);

        return shrine;
      }

      if (model is BlightPostModel blightPostModel)
      {
        var blight = Instantiate(blightPostModel.prefab);
        var state = new BlightPostState(blightPostModel, RecipesService.CreateIntialBlightPostRecipes(blightPostModel), GetId(), rotation, GetGoods(model));
        blight.SetUp(blightPostModel, state);

        return blight;
      }

      if (model is HydrantModel hydrantModel)
      {
        var hydrant = Instantiate(hydrantModel.prefab);
        var state = new HydrantState(hydrantModel, GetId(), rotation, GetGoods(model));
        hydrant.SetUp(hydrantModel, state);

        return hydrant;
      }

      if (model is ExtractorModel extractorModel)
      {
        var extractor = Instantiate(extractorModel.prefab);
        var state = new ExtractorState(extractorModel, GetId(), rotation, GetGoods(model));
        extractor.SetUp(extractorModel, state);

        return extractor;
      }

      if (model is RainCatcherModel rainCatcherModel)
      {
        var catcher = Instantiate(rainCatcherModel.prefab);
        var state = new RainCatcherState(rainCatcherModel, GetId(), rotation, GetGoods(model));
        catcher.SetUp(rainCatcherModel, state);

        return catcher;
      }

      if (model is SealModel sealModel)
      {
        var seal = Instantiate(sealModel.prefab);
        var state = new SealState(sealModel, GetId(), rotation, GetGoods(model));
        seal.SetUp(sealModel, state);

        return seal;
      }

      // This is reached for a null model or for a model type with no branch above. The model's
      // string form is used as the message.
      throw new System.NotImplementedException($"{model}");
    }

    /// <summary>
    /// During the first tutorial of the current biome, new camps start with CampMode.None.
    /// Otherwise the stored preference value is cast to CampMode.
    /// </summary>
    private CampMode GetDefaultCampMode()
    {
      if (TutorialService.IsFirstTutorial(Biome))
      {
        return CampMode.None;
      }

      return (CampMode)ClientPrefsService.DefaultCampMode.Value;
    }

    private int GetId()
    {
      return StateService.GetUniqueId();
    }

    /// <summary>
    /// The construction cost array from ConstructionService is handed directly to the new state's
    /// constructor.
    /// </summary>
    private Good[] GetGoods(BuildingModel model)
    {
      return ConstructionService.GetConstructionCostFor(model);
    }
  }
}
