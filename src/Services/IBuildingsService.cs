/*
 * An IGameService registry of buildings and constructions. Each building kind has its own
 * dictionary keyed by int, which is filled by a Register overload, emptied by the matching
 * Unregister and read by a typed Get accessor. Constructions go through RegisterConstruction and
 * UnregisterConstruction, which take the base Building type, and GetBuildingOrConstruction reads
 * across both groups. Further members hold production buildings, building blights and an array of
 * construction lists, count or test for buildings of a model, change a building's priority locally
 * or globally, and return the main hearth.
 */
using System.Collections.Generic;
using Rendania.Buildings;

namespace Rendania.Services
{
  public interface IBuildingsService : IGameService
  {
    List<ProductionBuilding> ProductionBuildings { get; }
    List<BuildingBlight> BuildingsBlights { get; }
    /// <summary>
    /// Every dictionary is keyed by int, which matches the int id taken by the Get accessors and
    /// HasBuilding.
    /// </summary>
    Dictionary<int, Building> Buildings { get; }
    Dictionary<int, Building> Constructions { get; }
    Dictionary<int, House> Houses { get; }
    Dictionary<int, Farm> Farms { get; }
    Dictionary<int, Farmfield> Farmfields { get; }
    Dictionary<int, Workshop> Workshops { get; }
    Dictionary<int, Mine> Mines { get; }
    Dictionary<int, Road> Roads { get; }
    Dictionary<int, Storage> Storages { get; }
    Dictionary<int, Hearth> Hearths { get; }
    Dictionary<int, GathererHut> GathererHuts { get; }
    Dictionary<int, Camp> Camps { get; }
    Dictionary<int, Decoration> Decorations { get; }
    Dictionary<int, Institution> Institutions { get; }
    Dictionary<int, Relic> Relics { get; }
    Dictionary<int, TradingPost> TradingPosts { get; }
    Dictionary<int, Collector> Collectors { get; }
    Dictionary<int, Altar> Altars { get; }
    Dictionary<int, Shrine> Shrines { get; }
    Dictionary<int, BlightPost> BlightPosts { get; }
    Dictionary<int, Hydrant> Hydrants { get; }
    Dictionary<int, Extractor> Extractors { get; }
    Dictionary<int, RainCatcher> RainCatchers { get; }
    Dictionary<int, Seal> Seals { get; }
    List<Building>[] OrderedConstruction { get; }

    void RegisterConstruction(Building building);
    /// <summary>
    /// C# picks the overload by the argument's static type at compile time, so a building passed
    /// through a Building variable will not bind here.
    /// </summary>
    void Register(House house);
    void Register(Farm farm);
    void Register(Farmfield field);
    void Register(Workshop workshop);
    void Register(Mine mine);
    void Register(Road road);
    void Register(Storage storage);
    void Register(Hearth hearth);
    void Register(GathererHut gathererHut);
    void Register(Camp camps);
    void Register(Decoration decoration);
    void Register(Institution institution);
    void Register(Relic relic);
    void Register(TradingPost tradingPost);
    void Register(Collector collector);
    void Register(Altar altar);
    void Register(Shrine shrine);
    void Register(BlightPost post);
    void Register(Hydrant hydrant);
    void Register(Extractor extractor);
    void Register(RainCatcher rainCatcher);
    void Register(Seal seal);
    
    /// <summary>
    /// These Unregister overloads match the Register set one for one. A new building kind therefore
    /// needs a dictionary, a Register, an Unregister and a Get accessor.
    /// </summary>
    void UnregisterConstruction(Building building);
    void Unregister(House house);
    void Unregister(Farm farm);
    void Unregister(Farmfield field);
    void Unregister(Workshop workshop);
    void Unregister(Mine mine);
    void Unregister(Road road);
    void Unregister(Storage storage);
    void Unregister(Hearth hearth);
    void Unregister(GathererHut gathererHut);
    void Unregister(Camp camp);
    void Unregister(Decoration decoration);
    void Unregister(Institution institution);
    void Unregister(Relic relic);
    void Unregister(TradingPost tradingPost);
    void Unregister(Collector collector);
    void Unregister(Altar altar);
    void Unregister(Shrine shrine);
    void Unregister(BlightPost post);
    void Unregister(Hydrant hydrant);
    void Unregister(Extractor extractor);
    void Unregister(RainCatcher rainCatcher);
    void Unregister(Seal seal);

    Building GetBuilding(int id);
    Building GetConstruction(int id);
    Building GetBuildingOrConstruction(int id);
    House GetHouse(int id);
    Farm GetFarm(int id);
    Farmfield GetFarmfield(int id);
    Workshop GetWorkshop(int id);
    Mine GetMine(int id);
    Road GetRoad(int id);
    Storage GetStorage(int id);
    Hearth GetHearth(int id);
    GathererHut GetGathererHut(int id);
    Camp GetCamp(int id);
    Decoration GetDecoration(int id);
    Institution GetInstitution(int id);
    Relic GetRelic(int id);
    TradingPost GetTradingPost(int id);
    Collector GetCollector(int id);
    Altar GetAltar(int id);
    Shrine GetShrine(int id);
    BlightPost GetBlightPost(int id);
    Hydrant GetHydrant(int id);
    Extractor GetExtractor(int id);
    RainCatcher GetRainCatcher(int id);
    Seal GetSeal(int id);

    /// <summary>
    /// Takes the model as a string, while GetBuildingAmount and HasAny take a BuildingModel.
    /// </summary>
    List<Building> GetBuildings(string model);
    /// <summary>
    /// An optional parameter's default comes from the type the call goes through. A call made
    /// through this interface without the argument passes true, whatever default an implementing
    /// class declares.
    /// </summary>
    int GetBuildingAmount(BuildingModel model, bool includeConstructions = true);
    void ChangePriorityTo(Building building, int newPrio);
    void ChangeGlobalPriorityTo(Building building, int newPrio);
    bool HasBuilding(int id);
    bool HasAny(BuildingModel model);
    Hearth GetMainHearth();
  }
}
