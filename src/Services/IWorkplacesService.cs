/*
 * Workplace perk contract. Perks can be added or removed per building model or per production
 * building, checked on a production building, and listed by building name; separate calls report a
 * villager joining or leaving a production building.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.Characters.Villagers;

namespace Rendania.Services {
  public interface IWorkplacesService : IGameService {
    void AddPerk(BuildingModel building, VillagerPerkModel perk);
    void RemovePerk(BuildingModel building, VillagerPerkModel perk);
    void AddPerk(ProductionBuilding building, VillagerPerkModel perk);
    void RemovePerk(ProductionBuilding building, VillagerPerkModel perk);
    bool HasPerk(ProductionBuilding building, VillagerPerkModel perk);
    void WorkplaceLeft(Villager villager, ProductionBuilding building);
    void WorkplaceJoined(Villager villager, ProductionBuilding building);
    List<string> GetPerksFor(string building);
  }
}
