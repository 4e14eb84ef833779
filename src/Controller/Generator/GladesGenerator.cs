/*
 * Builds one glade state per generated glade by collecting, from the shared world state, every
 * reward, deposit, spring, ore, building and relic whose key field lies inside that glade. Each
 * object is matched only by the field it is stored under. A multi-cell deposit keyed by its
 * position therefore belongs to the glade holding that position, even if its area reaches past it.
 * The result reflects whatever the world dictionaries hold when Generate is called, so objects
 * added later are not included.
 */
using System.Collections.Generic;
using Rendania.MapObjects;
using Rendania.Model.State;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Controller.Generator
{
    public class GladesGenerator : Serviceable
    {
        private readonly MapModel mapModel;


        public GladesGenerator(MapModel mapModel)
        {
            this.mapModel = mapModel;
        }

        public List<GladeState> Generate()
        {
            var states = new List<GladeState>();

            // Output order matches mapModel.glades, one state per entry.
            foreach (GladeGenerationState service in mapModel.glades)
                states.Add(CreateFromModel(service.model, service.fields));

            return states;
        }

        private GladeState CreateFromModel(string model, List<Vector2Int> gladeFields)
        {
            return new GladeState()
            {
                model = model,
                fields = gladeFields,
                rewards = FindAllRewardsOn(gladeFields),
                deposits = FindAllDepositsOn(gladeFields),
                springs = FindAllSpringsOn(gladeFields),
                ore = FindAllOreOn(gladeFields),
                buildings = FindAllBuildingsOn(gladeFields),
                relics = FindAllRelicsOn(gladeFields),
            };
        }


        private List<GladeObjectState> FindAllRewardsOn(List<Vector2Int> fields)
        {
            List<GladeObjectState> rewardsState = new List<GladeObjectState>();
            // Matches run in field order; a field listed twice would add the same object twice.
            foreach (var field in fields)
                AddByField(field, StateService.World.gladesRewards, rewardsState);
            return rewardsState;
        }

        private List<ResourceDepositState> FindAllDepositsOn(List<Vector2Int> fields)
        {
            List<ResourceDepositState> depositsState = new List<ResourceDepositState>();
            foreach (var field in fields)
                AddByField(field, StateService.World.resourcesDeposits, depositsState);
            return depositsState;
        }

        private List<SpringState> FindAllSpringsOn(List<Vector2Int> fields)
        {
            List<SpringState> springsState = new List<SpringState>();
            foreach (var field in fields)
                AddByField(field, StateService.World.springs, springsState);
            return springsState;
        }

        private List<OreState> FindAllOreOn(List<Vector2Int> fields)
        {
            List<OreState> oreState = new List<OreState>();
            foreach (var field in fields)
                AddByField(field, StateService.World.ore, oreState);
            return oreState;
        }

        private List<GladeObjectState> FindAllBuildingsOn(List<Vector2Int> fields)
        {
            List<GladeObjectState> buildingsState = new List<GladeObjectState>();
            foreach (var field in fields)
                AddByField(field, StateService.World.gladesBuildings, buildingsState);
            return buildingsState;
        }

        private List<GladeRelicState> FindAllRelicsOn(List<Vector2Int> fields)
        {
            List<GladeRelicState> relicsState = new List<GladeRelicState>();
            foreach (var field in fields)
                AddByField(field, StateService.World.gladesRelics, relicsState);
            return relicsState;
        }

        /// <summary>
        /// Exact key lookup; a field with no entry adds nothing, so a glade without objects of a
        /// kind gets an empty list.
        /// </summary>
        private void AddByField<T>(Vector2Int field, Dictionary<Vector2Int, T> from, List<T> to)
        {
            if (from.ContainsKey(field))
                to.Add(from[field]);
        }
    }
}
