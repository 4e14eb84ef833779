/*
 * Manages perks villagers get from their workplace, keyed both by building type name and by
 * individual building id; both maps live in the shared buildings state. Adding or removing a perk
 * at either level applies it to, or removes it from, the current workers at once. WorkplaceJoined
 * applies race traits for the building's tags plus both perk lists, and records each applied name
 * on the villager so WorkplaceLeft can undo exactly those. Per-building entries are dropped when a
 * finished building is removed.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.Effects;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
    public class WorkplacesService : GameService, IWorkplacesService, IGameService, IService
    {
        private Dictionary<string, List<string>> Perks => Serviceable.StateService.Buildings.workplacesPerks;

        private Dictionary<int, List<string>> PerksById => Serviceable.StateService.Buildings.workplacesPerksById;

        protected override UniTask OnLoading()
        {
            PrepareForEvents();
            return base.OnLoading();
        }

        private void PrepareForEvents()
        {
            // Deletes the id-keyed list of a removed building so its perks do not stay in state.
            Serviceable.GameBlackboardService.FinishedBuildingRemoved.Where((Building b) => PerksById.ContainsKey(b.Id)).Subscribe(delegate (Building b)
            {
                PerksById.Remove(b.Id);
            }).AddTo(destroyDisposables);
        }

        /// <summary>
        /// Records the perk name at type level, then applies it to every villager whose workplace
        /// has this building model. The list allows duplicates, so adding the same perk twice
        /// records it twice.
        /// </summary>
        public void AddPerk(BuildingModel building, VillagerPerkModel perk)
        {
            EnsureBuilding(building.Name);
            Perks[building.Name].Add(perk.Name);
            foreach (Villager value in Serviceable.VillagersService.Villagers.Values)
            {
                if (value.HasWorkplace() && value.GetWorkplace().BuildingModel == building)
                {
                    ApplyVillagerPerk(value, perk);
                }
            }
        }

        /// <summary>
        /// List.Remove drops only the first matching name.
        /// </summary>
        public void RemovePerk(BuildingModel building, VillagerPerkModel perk)
        {
            EnsureBuilding(building.Name);
            Perks[building.Name].Remove(perk.Name);
            foreach (Villager value in Serviceable.VillagersService.Villagers.Values)
            {
                if (value.HasWorkplace() && value.GetWorkplace().BuildingModel == building)
                {
                    RemoveVillagerPerk(value, perk);
                }
            }
        }

        public List<string> GetPerksFor(string building)
        {
            EnsureBuilding(building);
            return Perks[building];
        }

        /// <summary>
        /// Creates an empty list on demand, so getters never return null and Add or Remove never
        /// miss the key.
        /// </summary>
        public void EnsureBuilding(string building)
        {
            if (!Perks.ContainsKey(building))
            {
                Perks.Add(building, new List<string>());
            }
        }

        /// <summary>
        /// Applies only to workers who are still alive, since GetVillager asserts on unknown ids.
        /// </summary>
        public void AddPerk(ProductionBuilding building, VillagerPerkModel perk)
        {
            EnsureBuilding(building.Id);
            PerksById[building.Id].Add(perk.Name);
            foreach (int worker in building.Workers)
            {
                if (Serviceable.VillagersService.IsAlive(worker))
                {
                    ApplyVillagerPerk(Serviceable.VillagersService.GetVillager(worker), perk);
                }
            }
        }

        public void RemovePerk(ProductionBuilding building, VillagerPerkModel perk)
        {
            EnsureBuilding(building.Id);
            PerksById[building.Id].Remove(perk.Name);
            foreach (int worker in building.Workers)
            {
                if (Serviceable.VillagersService.IsAlive(worker))
                {
                    RemoveVillagerPerk(Serviceable.VillagersService.GetVillager(worker), perk);
                }
            }
        }

        public bool HasPerk(ProductionBuilding building, VillagerPerkModel perk)
        {
            return PerksById.ContainsKey(building.Id) && PerksById[building.Id].Contains(perk.Name);
        }

        public List<string> GetPerksFor(int buildingId)
        {
            EnsureBuilding(buildingId);
            return PerksById[buildingId];
        }

        public void EnsureBuilding(int buildingId)
        {
            if (!PerksById.ContainsKey(buildingId))
            {
                PerksById.Add(buildingId, new List<string>());
            }
        }

        public void WorkplaceLeft(Villager villager, ProductionBuilding building)
        {
            RemovePerks(villager, building);
        }

        /// <summary>
        /// A null building applies nothing.
        /// </summary>
        public void WorkplaceJoined(Villager villager, ProductionBuilding building)
        {
            if (!(building == null))
            {
                AddPerksFor(villager, building);
            }
        }

        /// <summary>
        /// Undoes everything recorded on the villager: villager perks, global effects removed with
        /// the same context and 0 used when applying, and building perks. All three records are
        /// then cleared, even when the building perks were skipped because the building is gone.
        /// </summary>
        private void RemovePerks(Villager villager, ProductionBuilding building)
        {
            foreach (string item in villager.Perks.workplacePerks)
            {
                Serviceable.Settings.GetVillagerPerk(item).Remove(villager);
            }

            foreach (string globalPerk in villager.Perks.workplaceGlobalPerks)
            {
                Serviceable.Settings.GetEffect(globalPerk).Remove(EffectContextType.None, 0);
            }

            RemoveBuildingsPerks(villager, building);
            villager.Perks.workplacePerks.Clear();
            villager.Perks.workplaceGlobalPerks.Clear();
            villager.Perks.workplaceBuildingsPerks.Clear();
        }

        private void RemoveBuildingsPerks(Villager villager, ProductionBuilding building)
        {
            if (!(building == null) && !building.IsRemoved.Value)
            {
                foreach (string item in villager.Perks.workplaceBuildingsPerks)
                {
                    Serviceable.Settings.GetBuildingPerk(item).Remove(building);
                }
            }
        }

        /// <summary>
        /// Order: race traits for each building tag, then type-level perks, then id-level perks.
        /// Each is recorded by the Apply helpers.
        /// </summary>
        private void AddPerksFor(Villager villager, Building building)
        {
            foreach (BuildingTagModel tag in building.BuildingModel.tags)
            {
                if (villager.raceModel.HasCharacteristicsFor(tag))
                {
                    Apply(villager, building, villager.raceModel.GetCharacteristicsFor(tag));
                }
            }

            foreach (string perk in GetPerksFor(building.Name))
            {
                ApplyVillagerPerk(villager, Serviceable.Settings.GetVillagerPerk(perk));
            }

            foreach (string perk in GetPerksFor(building.Id))
            {
                ApplyVillagerPerk(villager, Serviceable.Settings.GetVillagerPerk(perk));
            }
        }

        private void Apply(Villager villager, Building building, RaceCharacteristicModel model)
        {
            // Each optional part is tested through its bool conversion, and only parts that are
            // set get applied.
            if ((bool)model.effect)
            {
                ApplyVillagerPerk(villager, model.effect);
            }

            if ((bool)model.buildingPerk)
            {
                ApplyBuildingPerk(villager, building, model.buildingPerk);
            }

            if ((bool)model.globalEffect)
            {
                ApplyGlobalEffect(villager, model.globalEffect);
            }
        }

        /// <summary>
        /// Applies the perk, then records its name so RemovePerks can undo it.
        /// </summary>
        private void ApplyVillagerPerk(Villager villager, VillagerPerkModel perk)
        {
            perk.Apply(villager);
            villager.Perks.workplacePerks.Add(perk.Name);
        }

        private void ApplyGlobalEffect(Villager villager, EffectModel reward)
        {
            reward.Apply(EffectContextType.None, 0);
            villager.Perks.workplaceGlobalPerks.Add(reward.Name);
        }

        private void ApplyBuildingPerk(Villager villager, Building building, BuildingPerkModel perk)
        {
            perk.Apply(building);
            villager.Perks.workplaceBuildingsPerks.Add(perk.Name);
        }

        /// <summary>
        /// Drops one record of the name, then reverts the perk on the villager.
        /// </summary>
        private void RemoveVillagerPerk(Villager villager, VillagerPerkModel perk)
        {
            villager.Perks.workplacePerks.Remove(perk.Name);
            perk.Remove(villager);
        }

        private Building GetBuilding(int buildingId)
        {
            return Serviceable.BuildingsService.GetBuilding(buildingId);
        }
    }
}
