/*
 * Keeps the registry of finished buildings and of buildings still under construction, all keyed by
 * integer id. Each typed Register call adds the building to its type's dictionary, to the shared
 * Buildings dictionary and to a per-model-name list. Where they apply, it also adds it to the
 * production list and the blight list. Unregister undoes the same steps, so every add needs a
 * matching remove through the same typed overload. Constructions live in their own dictionary plus
 * a ConstructionQueue that orders them by priority and placement time. Lookups by id assert only
 * when debug assertions are on, and otherwise rely on the dictionary indexer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class BuildingsService : GameService, IBuildingsService
    {
        /// <summary>
        /// Exposes the queue's own array, not a copy, so callers see live changes; index 0 holds
        /// priority 5 and index 10 holds priority -5.
        /// </summary>
        public List<Building>[] OrderedConstruction => constructionQueue.priorities;
        public List<ProductionBuilding> ProductionBuildings { get; } = new List<ProductionBuilding>();
        public List<BuildingBlight> BuildingsBlights { get; } = new List<BuildingBlight>();

        /// <summary>
        /// Every registered finished building of any type, keyed by BuildingState.id; constructions
        /// are kept separately in Constructions, keyed by building.Id.
        /// </summary>
        public Dictionary<int, Building> Buildings { get; } = new Dictionary<int, Building>();
        public Dictionary<int, Building> Constructions { get; } = new Dictionary<int, Building>();
        public Dictionary<int, House> Houses { get; private set; } = new Dictionary<int, House>();
        public Dictionary<int, Farm> Farms { get; } = new Dictionary<int, Farm>();
        public Dictionary<int, Farmfield> Farmfields { get; } = new Dictionary<int, Farmfield>();
        public Dictionary<int, Workshop> Workshops { get; } = new Dictionary<int, Workshop>();
        public Dictionary<int, Mine> Mines { get; } = new Dictionary<int, Mine>();
        public Dictionary<int, Road> Roads { get; } = new Dictionary<int, Road>();
        public Dictionary<int, Storage> Storages { get; } = new Dictionary<int, Storage>();
        public Dictionary<int, Hearth> Hearths { get; } = new Dictionary<int, Hearth>();
        public Dictionary<int, GathererHut> GathererHuts { get; } = new Dictionary<int, GathererHut>();
        public Dictionary<int, Camp> Camps { get; } = new Dictionary<int, Camp>();
        public Dictionary<int, Decoration> Decorations { get; } = new Dictionary<int, Decoration>();
        public Dictionary<int, Institution> Institutions { get; } = new Dictionary<int, Institution>();
        public Dictionary<int, Relic> Relics { get; } = new Dictionary<int, Relic>();
        public Dictionary<int, TradingPost> TradingPosts { get; } = new Dictionary<int, TradingPost>();
        public Dictionary<int, Collector> Collectors { get; } = new Dictionary<int, Collector>();
        public Dictionary<int, Altar> Altars { get; } = new Dictionary<int, Altar>();
        public Dictionary<int, Shrine> Shrines { get; } = new Dictionary<int, Shrine>();
        public Dictionary<int, BlightPost> BlightPosts { get; } = new Dictionary<int, BlightPost>();
        public Dictionary<int, Hydrant> Hydrants { get; } = new Dictionary<int, Hydrant>();
        public Dictionary<int, Extractor> Extractors { get; } = new Dictionary<int, Extractor>();
        public Dictionary<int, RainCatcher> RainCatchers { get; } = new Dictionary<int, RainCatcher>();
        public Dictionary<int, Seal> Seals { get; } = new Dictionary<int, Seal>();

        readonly ConstructionQueue constructionQueue = new ConstructionQueue();
        /// <summary>
        /// Groups registered buildings by BuildingModel.Name for GetBuildings and HasAny. An entry
        /// can hold an empty list once its last building is unregistered, or after Unregister runs
        /// for a name that was never registered.
        /// </summary>
        readonly Dictionary<string, List<Building>> modelsMap = new Dictionary<string, List<Building>>();

        /// <summary>
        /// Adds the building to both Constructions and the priority queue. Dictionary.Add throws if
        /// the id is already present, so a building can be registered as a construction only once
        /// until it is unregistered.
        /// </summary>
        public void RegisterConstruction(Building building)
        {
            Constructions.Add(building.Id, building);
            constructionQueue.Add(building);
        }

        public void Register(House house) => Register(Houses, house);
        public void Register(Farm farm) => Register(Farms, farm);
        public void Register(Farmfield field) => Register(Farmfields, field);
        public void Register(Workshop workshop) => Register(Workshops, workshop);
        public void Register(Mine mine) => Register(Mines, mine);
        public void Register(Road road) => Register(Roads, road);
        public void Register(Storage storage) => Register(Storages, storage);
        public void Register(Hearth hearth) => Register(Hearths, hearth);
        public void Register(GathererHut gathererHut) => Register(GathererHuts, gathererHut);
        public void Register(Camp camp) => Register(Camps, camp);
        public void Register(Decoration decoration) => Register(Decorations, decoration);
        public void Register(Institution institution) => Register(Institutions, institution);
        public void Register(Relic relic) => Register(Relics, relic);
        public void Register(TradingPost tradingPost) => Register(TradingPosts, tradingPost);
        public void Register(Collector collector) => Register(Collectors, collector);
        public void Register(Altar altar) => Register(Altars, altar);
        public void Register(Shrine shrine) => Register(Shrines, shrine);
        public void Register(BlightPost post) => Register(BlightPosts, post);
        public void Register(Hydrant hydrant) => Register(Hydrants, hydrant);
        public void Register(Extractor extractor) => Register(Extractors, extractor);
        public void Register(RainCatcher rainCatcher) => Register(RainCatchers, rainCatcher);
        public void Register(Seal seal) => Register(Seals, seal);

        /// <summary>
        /// Both Add calls throw on an id that is already present. Because dict is written first, a
        /// clash found only in Buildings leaves the building in its typed dictionary but nowhere
        /// else.
        /// </summary>
        void Register<T>(Dictionary<int, T> dict, T building) where T : Building
        {
            dict.Add(building.BuildingState.id, building);
            Buildings.Add(building.BuildingState.id, building);
            if (!modelsMap.ContainsKey(building.BuildingModel.Name))
            {
                modelsMap[building.BuildingModel.Name] = new List<Building>();
            }

            modelsMap[building.BuildingModel.Name].Add(building);
            if (building is ProductionBuilding productionBuilding)
            {
                ProductionBuildings.Add(productionBuilding);
            }

            // A blight is tracked only if the building reports one at registration time;
            // Unregister checks HasBlight again when the building is removed.
            if (building.HasBlight())
            {
                BuildingsBlights.Add(building.GetBuildingBlight());
            }
        }

        public void UnregisterConstruction(Building building)
        {
            Constructions.Remove(building.Id);
            constructionQueue.Remove(building);
        }

        public void Unregister(House house) => Unregister(Houses, house);
        public void Unregister(Farm farm) => Unregister(Farms, farm);
        public void Unregister(Farmfield field) => Unregister(Farmfields, field);
        public void Unregister(Workshop workshop) => Unregister(Workshops, workshop);
        public void Unregister(Mine mine) => Unregister(Mines, mine);
        public void Unregister(Road road) => Unregister(Roads, road);
        public void Unregister(Hearth hearth) => Unregister(Hearths, hearth);
        public void Unregister(Storage storage) => Unregister(Storages, storage);
        public void Unregister(GathererHut gathererHut) => Unregister(GathererHuts, gathererHut);
        public void Unregister(Camp camp) => Unregister(Camps, camp);
        public void Unregister(Decoration decoration) => Unregister(Decorations, decoration);
        public void Unregister(Institution institution) => Unregister(Institutions, institution);
        public void Unregister(Relic relic) => Unregister(Relics, relic);
        public void Unregister(TradingPost tradingPost) => Unregister(TradingPosts, tradingPost);
        public void Unregister(Collector collector) => Unregister(Collectors, collector);
        public void Unregister(Altar altar) => Unregister(Altars, altar);
        public void Unregister(Shrine shrine) => Unregister(Shrines, shrine);
        public void Unregister(BlightPost post) => Unregister(BlightPosts, post);
        public void Unregister(Hydrant hydrant) => Unregister(Hydrants, hydrant);
        public void Unregister(Extractor extractor) => Unregister(Extractors, extractor);
        public void Unregister(RainCatcher rainCatcher) => Unregister(RainCatchers, rainCatcher);
        public void Unregister(Seal seal) => Unregister(Seals, seal);

        /// <summary>
        /// Dictionary.Remove and List.Remove return false instead of throwing, so unregistering an
        /// unknown building leaves the collections unchanged, apart from the model entry created
        /// below.
        /// </summary>
        void Unregister<T>(Dictionary<int, T> dict, T building) where T : Building
        {
            dict.Remove(building.BuildingState.id);
            Buildings.Remove(building.BuildingState.id);
            // Creates an empty list for an unknown model name so the Remove below has a target;
            // afterwards GetBuildings returns that empty list instead of null.
            if (!modelsMap.ContainsKey(building.BuildingModel.Name))
            {
                modelsMap[building.BuildingModel.Name] = new List<Building>();
            }

            modelsMap[building.BuildingModel.Name].Remove(building);
            if (building is ProductionBuilding productionBuilding)
            {
                ProductionBuildings.Remove(productionBuilding);
            }

            if (building.HasBlight())
            {
                BuildingsBlights.Remove(building.GetBuildingBlight());
            }
        }


        public Building GetBuilding(int id) => Get(Buildings, id);
        public Building GetConstruction(int id) => Get(Constructions, id);

        /// <summary>
        /// Checks finished buildings first and falls back to constructions; if the id is in
        /// neither, the Constructions indexer throws KeyNotFoundException.
        /// </summary>
        public Building GetBuildingOrConstruction(int id)
        {
            if (!Buildings.ContainsKey(id))
            {
                return Constructions[id];
            }

            return Buildings[id];
        }


        public Farm GetFarm(int id) => Get(Farms, id);
        public House GetHouse(int id) => Get(Houses, id);
        public Farmfield GetFarmfield(int id) => Get(Farmfields, id);
        public Workshop GetWorkshop(int id) => Get(Workshops, id);
        public Mine GetMine(int id) => Get(Mines, id);
        public Road GetRoad(int id) => Get(Roads, id);
        public Storage GetStorage(int id) => Get(Storages, id);
        public Hearth GetHearth(int id) => Get(Hearths, id);
        public GathererHut GetGathererHut(int id) => Get(GathererHuts, id);
        public Camp GetCamp(int id) => Get(Camps, id);
        public Decoration GetDecoration(int id) => Get(Decorations, id);
        public Institution GetInstitution(int id) => Get(Institutions, id);
        public Relic GetRelic(int id) => Get(Relics, id);
        public TradingPost GetTradingPost(int id) => Get(TradingPosts, id);
        public Collector GetCollector(int id) => Get(Collectors, id);
        public Altar GetAltar(int id) => Get(Altars, id);
        public Shrine GetShrine(int id) => Get(Shrines, id);
        public BlightPost GetBlightPost(int id) => Get(BlightPosts, id);
        public Hydrant GetHydrant(int id) => Get(Hydrants, id);
        public Extractor GetExtractor(int id) => Get(Extractors, id);
        public RainCatcher GetRainCatcher(int id) => Get(RainCatchers, id);
        public Seal GetSeal(int id) => Get(Seals, id);

        /// <summary>
        /// With DebugModes.Assertions on, a missing id fails the assertion with the id in its
        /// message; with it off, the indexer throws KeyNotFoundException instead.
        /// </summary>
        T Get<T>(Dictionary<int, T> dict, int id)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(dict.ContainsKey(id), $"Can't find building with id: {id}!");
            }

            return dict[id];
        }

        public bool HasBuilding(int id)
        {
            return Buildings.ContainsKey(id);
        }

        /// <summary>
        /// Returns null for a name never seen, otherwise the live internal list, which later
        /// Register and Unregister calls keep changing.
        /// </summary>
        public List<Building> GetBuildings(string model)
        {
            if (!modelsMap.ContainsKey(model))
            {
                return null;
            }

            return modelsMap[model];
        }

        public void ChangePriorityTo(Building building, int newPrio)
        {
            constructionQueue.ChangePriorityTo(building, newPrio);
        }

        //all Houses, Farms, Farmfields, etc
        public void ChangeGlobalPriorityTo(Building building, int newPrio)
        {
            // Moves every construction that shares the given building's model, including that
            // building itself if it is under construction. Only the queue changes, not
            // Constructions, so enumerating Constructions.Values here does not invalidate the
            // enumeration.
            foreach (Building b in Constructions.Values)
            {
                if (b.BuildingModel == building.BuildingModel)
                {
                    ChangePriorityTo(b, newPrio);
                }
            }
        }


        /// <summary>
        /// Counts by scanning whole dictionaries and comparing models with ==. With 3 finished
        /// buildings and 1 construction of the model, it returns 4, or 3 when includeConstructions
        /// is false.
        /// </summary>
        public int GetBuildingAmount(BuildingModel model, bool includeConstructions = true)
        {
            if (!includeConstructions)
            {
                return Buildings.Count(b => b.Value.BuildingModel == model);
            }

            return Buildings.Count(b => b.Value.BuildingModel == model) +
                Constructions.Count(b => b.Value.BuildingModel == model);
        }

        /// <summary>
        /// Matches by model name rather than by model object, and requires a non-empty list,
        /// because Unregister can leave empty lists behind.
        /// </summary>
        public bool HasAny(BuildingModel model)
        {
            return modelsMap.ContainsKey(model.Name) && modelsMap[model.Name].Count > 0;
        }

        /// <summary>
        /// Returns the first hearth in the dictionary's enumeration order; Enumerable.First throws
        /// InvalidOperationException when no hearth is registered.
        /// </summary>
        public Hearth GetMainHearth()
        {
            return Hearths.Values.First();
        }
    }
}
