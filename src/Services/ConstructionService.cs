/*
 * Answers the building-placement and construction questions for the map. Grid, bounds and glade
 * checks go to MapService and GladesService, and construction costs are cached per building name
 * at the current cost rate. It also counts and cycles through the buildings and construction sites
 * that share an aggregation name, so the camera can step between them. It decides whether a
 * building may be moved or rotated, and what a move costs, from its model, its state, active
 * effects and debug modes. OnLoading subscribes to cost-rate changes, which makes every
 * construction site refresh its cost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Controller.VFX;
using Rendania.Meta;
using Rendania.Model;
using Rendania.Tutorial;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;

namespace Rendania.Services {
    public class ConstructionService : GameService, IConstructionService {
        public Lockable MovingBetweenLock { get; } = new();

        /// <summary>
        /// The rate the cost cache was filled at. It starts at int.MinValue, so the first
        /// GetConstructionCostFor call never matches it: the call clears the cache and takes the
        /// live rate.
        /// </summary>
        float cachedConstructionCost = int.MinValue;
        Dictionary<string, Good[]> constructionCostCache = new();
        /// <summary>
        /// Last focused building id for each name passed to ShowNext or ShowPrev. A missing name
        /// starts at 0.
        /// </summary>
        Dictionary<string, int> lastShown = new();

        protected override UniTask OnLoading() {
            PrepareForEvents();
            return base.OnLoading();
        }

        void PrepareForEvents() {
            Serviceable.EffectsService.OnConstructionCostsChanged
                .Subscribe(_ => UpdateCosts())
                .AddTo(destroyDisposables);
        }

        /// <summary>
        /// Only construction sites are refreshed here; finished buildings are not touched.
        /// </summary>
        void UpdateCosts() {
            foreach (var b in Serviceable.BuildingsService.Constructions.Values) {
                b.UpdateConstructionCost();
            }
        }

        public bool CanPlaceOnGrid(Building mapObject) {
            return Serviceable.MapService.CanPlaceOnGrid(mapObject, mapObject.Field, mapObject.Rotation,
                GetPlacementCheckType());
        }

        public bool IsFieldAvailable(Building mapObject, int x, int y) {
            return Serviceable.MapService.IsFieldAvailableFor(mapObject, x, y, mapObject.Rotation,
                GetPlacementCheckType());
        }

        /// <summary>
        /// Placement checks Grid. Rotation checks GridOnlyOthers instead (see
        /// GetRotationCheckType); both also check Glades and Self.
        /// </summary>
        GridCheck GetPlacementCheckType() {
            return GridCheck.Grid | GridCheck.Glades | GridCheck.Self;
        }

        public bool IsGridEmpty(int x, int y) {
            // A glade tile blocks the field only once GladesService has loaded, so the field
            // counts as empty before then.
            return Serviceable.MapService.IsFieldEmpty(x, y) && !IsUndiscoveredGlade(x, y);
        }

        bool IsUndiscoveredGlade(int x, int y) {
            return Serviceable.GladesService.Loaded && Serviceable.GladesService.IsGlade(new(x, y));
        }

        public bool IsNotOnGlade(Vector2Int isoPos, Vector2Int size) {
            // Walks the footprint from isoPos up to isoPos + size, excluding the far edge. For
            // (3,4) with size (2,2), it checks (3,4), (3,5), (4,4) and (4,5). A zero size checks
            // nothing and returns true.
            for (int x = isoPos.x; x < isoPos.x + size.x; ++x) {
                for (int y = isoPos.y; y < isoPos.y + size.y; ++y) {
                    if (IsUndiscoveredGlade(x, y)) {
                        return false;
                    }
                }
            }

            return true;
        }

        public void PlaceOnGrid(Building mapObject) {
            Serviceable.MapService.PlaceOnGrid(mapObject);
        }

        public void RemoveFromGrid(Building mapObject) {
            Serviceable.MapService.RemoveFromGrid(mapObject);
        }

        public bool InBounds(IMapObject mapObject) {
            return InBounds(mapObject.Field, mapObject.Size);
        }

        public bool InBounds(IMapObject mapObject, Vector2Int newPos) {
            return InBounds(newPos, mapObject.Size);
        }

        /// <summary>
        /// Uses the same footprint walk as IsNotOnGlade and stops at the first cell outside Fields.
        /// </summary>
        public bool InBounds(Vector2Int isoPos, Vector2Int size) {
            for (int x = isoPos.x; x < isoPos.x + size.x; ++x) {
                for (int y = isoPos.y; y < isoPos.y + size.y; ++y) {
                    if (!InBounds(x, y)) {
                        return false;
                    }
                }
            }

            return true;
        }

        public bool InBounds(int x, int y) {
            return Serviceable.MapService.Fields.InBounds(x, y);
        }

        public Good[] GetConstructionCostFor(BuildingModel building) {
            // In construction debug mode every building is free.
            if (DebugModes.Construction) {
                return new Good[0];
            }

            // The whole cache is dropped when the effect rate changes, for example from 1.0 to
            // 1.2. Every name is then priced again at the new rate on its next request.
            if (!GetCurrentCostsRate().Approximately(cachedConstructionCost)) {
                constructionCostCache.Clear();
                cachedConstructionCost = GetCurrentCostsRate();
            }

            // Entries are keyed by building name, and the same array instance is returned on each
            // later request.
            if (!constructionCostCache.ContainsKey(building.Name)) {
                constructionCostCache.Add(building.Name, building.GetRequiredGoods(GetCurrentCostsRate()));
            }

            return constructionCostCache[building.Name];
        }

        float GetCurrentCostsRate() {
            return Serviceable.EffectsService.GetConstructionCostRate();
        }

        public int GetShowIndex(Building building) {
            // Gives a 1-based position among the buildings and sites with this aggregation name,
            // ordered by id. It gives 0 when the building is not in that list.
            return GetAllBuildingsOf(building.BuildingModel.AggregationName).IndexOf(building) + 1;
        }

        public void ShowNext(string name) {
            if (!lastShown.ContainsKey(name)) {
                lastShown.Add(name, 0);
            }

            ShowNext(name, lastShown[name]);
        }

        public void ShowPrev(string name) {
            if (!lastShown.ContainsKey(name)) {
                lastShown.Add(name, 0);
            }

            ShowPrev(name, lastShown[name]);
        }

        /// <summary>
        /// A 0 from GetNextId means nothing to show. In that case the camera stays put and
        /// lastShown keeps its old value.
        /// </summary>
        public void ShowNext(string name, int id) {
            int nextId = GetNextId(id, name, false);
            if (nextId == 0) {
                return;
            }

            Show(nextId);
            lastShown[name] = nextId;
        }

        public void ShowPrev(string name, int id) {
            int nextId = GetNextId(id, name, true);
            if (nextId == 0) {
                return;
            }

            Show(nextId);
            lastShown[name] = nextId;
        }

        public int GetNextId(int lastId, string name, bool reverse) {
            // The name is resolved to its aggregation name first, so all variants grouped under it
            // are cycled together.
            var buildings = GetAllBuildingsOf(GetAggregationName(name));
            if (buildings.Count == 0) {
                return 0;
            }

            // With a single building, the result is that building whatever lastId is.
            if (buildings.Count == 1) {
                return buildings[0].Id;
            }

            // FindIndex returns -1 when lastId is not in the list, as with the initial 0 from
            // lastShown. A forward step then starts from index 0. The stepped index is wrapped by
            // ModAbs over the list count.
            int index = buildings.FindIndex(b => b.Id == lastId);
            int nextId = reverse ? index - 1 : index + 1;
            return buildings[nextId.ModAbs(buildings.Count)].Id;
        }

        /// <summary>
        /// Finished buildings and construction sites are merged and sorted by id. This gives
        /// GetNextId and GetShowIndex one stable order.
        /// </summary>
        static List<Building> GetAllBuildingsOf(string aggregationName) {
            return Serviceable.BuildingsService.Buildings.Values
                .Where(b => b.BuildingModel.AggregationName == aggregationName)
                .Concat(Serviceable.BuildingsService.Constructions.Values.Where(c =>
                    c.BuildingModel.AggregationName == aggregationName))
                .OrderBy(c => c.Id)
                .ToList();
        }

        string GetAggregationName(string buildingName) {
            return Serviceable.Settings.GetBuilding(buildingName).AggregationName;
        }

        public void Show(int id) {
            var b = Serviceable.BuildingsService.GetBuildingOrConstruction(id);
            Serviceable.GameInputService.Focus(b, true);
        }

        public bool CanMoveBetween(BuildingModel model) {
            // Moving between needs at least two matching buildings or sites. Showing needs one.
            return model.canBeMovedBetween && GetAggregatedAmount(model) > 1;
        }

        public bool CanShow(BuildingModel model) {
            return model.canBeMovedBetween && GetAggregatedAmount(model) > 0;
        }

        public int GetAggregatedAmount(BuildingModel model) {
            return Serviceable.BuildingsService.Buildings.Count(b => b.Value.BuildingModel.AggregationName == model.AggregationName)
                + Serviceable.BuildingsService.Constructions.Count(b => b.Value.BuildingModel.AggregationName == model.AggregationName);
        }

        public bool ShouldShowInShop(BuildingModel model) {
            return model.isInShop || DebugModes.Construction;
        }

        /// <summary>
        /// Checks run in a fixed order: the debug override, then a per-building block, then the
        /// rule for unfinished sites, and last the model rules. A block on the building wins over
        /// everything except debug mode.
        /// </summary>
        public bool CanBeMoved(Building building) {
            if (Serviceable.IsDebugMode && DebugModes.Construction) {
                return true;
            }

            if (building.IsMovingBlocked()) {
                return false;
            }

            if (CanMoveConstructionSite(building)) {
                return true;
            }

            return CanBeMoved(building.BuildingModel);
        }

        bool CanMoveConstructionSite(Building building) {
            // An unfinished site can be moved if its model is movableWithEffects, even when no
            // effect enables moving. Effects that block all moving are not checked on this path.
            return !building.BuildingState.finished && building.BuildingModel.movableWithEffects;
        }

        public bool CanBeRotatedInPlace(Building building) {
            if (!CanBeMoved(building)) {
                return false;
            }

            // A square footprint occupies the same cells after rotating, so no grid check is
            // needed.
            if (building.Size.x == building.Size.y) {
                return true;
            }

            return IsGridEmptyToRotate(
                building,
                building.Field,
                (building.Rotation + GetRotationDirection()).ModAbs(4)
            );
        }

        int GetRotationDirection() {
            if (!Serviceable.ClientPrefsService.ReverseBuildingRotation.Value) {
                return 1;
            }

            return -1;
        }

        bool IsGridEmptyToRotate(Building building, Vector2Int field, int rotation) {
            return Serviceable.MapService.CanPlaceOnGrid(
                building,
                field,
                rotation,
                GetRotationCheckType()
            );
        }

        GridCheck GetRotationCheckType() {
            return GridCheck.GridOnlyOthers | GridCheck.Glades | GridCheck.Self;
        }

        public bool CanBeMoved(BuildingModel model) {
            if (Serviceable.IsDebugMode && DebugModes.Construction) {
                return true;
            }

            // A blocking effect wins over the enabling effect. The enabling effect applies only to
            // models marked movableWithEffects. Otherwise the model's own movable flag decides.
            if (Serviceable.EffectsService.IsMovingBuildingsBlocked()) {
                return false;
            }

            if (Serviceable.EffectsService.IsMovingAllBuildingsEnabled() && model.movableWithEffects) {
                return true;
            }

            return model.movable;
        }

        public bool CanAffordMove(Building building) {
            // Buildings with no moving cost can always afford the move. Otherwise the main storage
            // must hold the model's movingCost.
            return !HasMovingCost(building) ||
                   Serviceable.StorageService.Main.IsAvailable(building.BuildingModel.movingCost);
        }

        public bool HasMovingCost(Building building) {
            // Unfinished sites never pay to move. An effect that enables moving all buildings also
            // waives the cost.
            if (!building.BuildingState.finished) {
                return false;
            }

            if (!building.BuildingModel.HasMovingCost()) {
                return false;
            }

            return !Serviceable.EffectsService.IsMovingAllBuildingsEnabled();
        }

        public bool CanConstruct(BuildingModel model) {
            // A maxAmount of zero or less means no limit.
            return model.maxAmount <= 0 ||
                   Serviceable.BuildingsService.GetBuildingAmount(model, true) < model.maxAmount;
        }

    }
}
