/*
 * Villager registry contract. Villagers are keyed by integer id and grouped into lists by
 * profession name and by race name, with observables for a new villager, a removed villager and
 * any change. Methods assign or release a profession at a production building workplace. Other
 * methods count villagers by race, profession, default profession or homelessness, spawn villagers
 * of a race, and kill a number of them with a loss type and a reason key.
 */
using System;
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Model;
using UniRx;
using UnityEngine;

namespace Rendania.Services {
  public interface IVillagersService : IGameService {
    int VillagerCount { get; }
    Dictionary<int, Villager> Villagers { get; }
    Dictionary<string, List<Villager>> Professions { get; }
    Dictionary<string, List<Villager>> Races { get; }

    IObservable<Unit> OnVillagersChanged { get; }
    IObservable<Villager> OnNewVillager { get; }
    IObservable<Villager> OnVillagerRemoved { get; }

    int GetProfessionCount(string profession);
    int GetProfessionCount(string race, string profession);
    void ReleaseFromProfession(Villager villager, bool manual = true);

    void SetProfession(Villager villager, string profession, ProductionBuilding building, int workplace,
      bool manual = true);

    Villager GetVillager(int id);
    void Register(Villager villager);
    void Unregister(Villager villager);
    bool IsAlive(int id);
    bool CanBeAssignedProfession(int id);
    int GetRaceAmount(string race);
    int GetDefaultProfessionAmount();
    int GetDefaultProfessionAmount(string race);
    int GetHomelessAmount();
    int GetHomelessAmount(string race);
    Villager GetDefaultProfessionVillager(string race, ProductionBuilding building);
    Villager SpawnNewVillager(RaceModel race);
    Villager SpawnNewVillager(RaceModel race, Vector3 position, Quaternion rotation);
    /// <summary>
    /// The kill overloads take an amount either overall or for one race name, each with a loss type
    /// and a reason key.
    /// </summary>
    void KillVillagers(int amount, VillagerLossType type, string reasonKey);
    void KillVillagers(string race, int amount, VillagerLossType type, string reasonKey);
  }
}
