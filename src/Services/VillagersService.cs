/*
 * Keeps the registry of villagers in three views: by id, by race and by profession name. Register
 * and Unregister update all three and emit change events. SetProfession and ReleaseFromProfession
 * move a villager between profession lists before telling the villager to change, and every list
 * change reports WorkerAssigned or WorkerUnassigned on the game blackboard. Spawning creates a
 * villager from its race prefab, sets it up, applies global villager perks and emits
 * OnNewVillager; spawning does not call Register itself. Queries count idle, homeless or per-race
 * villagers, and WorkersPriorityCalculator ranks idle candidates for a building.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.MapObjects;
using Rendania.Model;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class VillagersService : GameService, IVillagersService, IGameService, IService
    {
        /// <summary>
        /// Emits a bare signal after each Register and Unregister.
        /// </summary>
        private readonly Subject<Unit> villagersChangedSubject = new Subject<Unit>();

        private readonly Subject<Villager> newVillagerSubject = new Subject<Villager>();

        /// <summary>
        /// Emitted in Unregister, before the general changed signal.
        /// </summary>
        private readonly Subject<Villager> villagerRemovedSubject = new Subject<Villager>();

        /// <summary>
        /// Supplies the sort key used only by GetDefaultProfessionVillager.
        /// </summary>
        private readonly WorkersPriorityCalculator workersPriorityCalculator = new WorkersPriorityCalculator();

        /// <summary>
        /// Lists are created on first use in AddToProfession, so a missing key means no villager
        /// has been added to that profession yet; the count methods return 0 for it.
        /// </summary>
        public Dictionary<string, List<Villager>> Professions { get; private set; } = new Dictionary<string, List<Villager>>();


        public Dictionary<int, Villager> Villagers { get; private set; } = new Dictionary<int, Villager>();


        /// <summary>
        /// Keys come from the race settings at load time; looking up a race not in settings throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<string, List<Villager>> Races { get; private set; } = new Dictionary<string, List<Villager>>();


        public int VillagerCount => Villagers.Count;

        private string DefaultProfession => Serviceable.Settings.DefaultProfession.Name;

        public IObservable<Unit> OnVillagersChanged => villagersChangedSubject;

        public IObservable<Villager> OnNewVillager => newVillagerSubject;

        public IObservable<Villager> OnVillagerRemoved => villagerRemovedSubject;

        /// <summary>
        /// Only Races is filled in advance; Villagers and Professions start empty and grow as
        /// villagers register.
        /// </summary>
        protected override UniTask OnLoading()
        {
            foreach (RaceModel race in Serviceable.Settings.Races)
            {
                Races[race.Name] = new List<Villager>();
            }

            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Expects an idle villager, one with the default profession. A reserved workplace stops
        /// the change before any list is touched. Removing from the old list before adding to the
        /// new one keeps counts and blackboard events balanced. ChangeProfession is started without
        /// being awaited.
        /// </summary>
        public void SetProfession(Villager villager, string profession, ProductionBuilding building, int workplace, bool manual = true)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(villager.Profession == DefaultProfession);
            }

            // A null building skips the reservation check entirely.
            if (building != null && building.IsWorkplaceReserved(workplace))
            {
                Log.Info($"[Work] {villager} won't start working in {building} on as workplace {workplace} is already reserved!");
                return;
            }

            RemoveFromProfession(villager, villager.Profession);
            AddToProfession(villager, profession);
            villager.ChangeProfession(profession, building, workplace, manual).Forget();
        }

        /// <summary>
        /// Returns a working villager to the default profession with no building and workplace -1.
        /// </summary>
        public void ReleaseFromProfession(Villager villager, bool manual = true)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsFalse(villager.Profession == DefaultProfession);
            }

            RemoveFromProfession(villager, villager.Profession);
            AddToProfession(villager, DefaultProfession);
            villager.ChangeProfession(DefaultProfession, null, -1, manual).Forget();
        }

        public int GetProfessionCount(string profession)
        {
            if (!Professions.ContainsKey(profession))
            {
                return 0;
            }

            return Professions[profession].Count;
        }

        /// <summary>
        /// Counts only the villagers in the profession list whose Race matches.
        /// </summary>
        public int GetProfessionCount(string race, string profession)
        {
            if (!Professions.ContainsKey(profession) || !Professions[profession].Any())
            {
                return 0;
            }

            return Professions[profession].Count((Villager v) => v.Race == race);
        }

        /// <summary>
        /// With assertions off, an unknown id throws KeyNotFoundException from the indexer.
        /// </summary>
        public Villager GetVillager(int id)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(Villagers.ContainsKey(id), $"Can't find villager of id {id}");
            }

            return Villagers[id];
        }

        /// <summary>
        /// The villager's Race and Profession must already be set, because RegisterRace and
        /// AddToProfession index lists by them. A duplicate id makes Dictionary.Add throw.
        /// </summary>
        public void Register(Villager villager)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsFalse(Villagers.ContainsKey(villager.Id));
            }

            Villagers.Add(villager.Id, villager);
            RegisterRace(villager);
            AddToProfession(villager, villager.Profession);
            villagersChangedSubject.OnNext(Unit.Default);
        }

        private void RegisterRace(Villager villager)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsFalse(Races[villager.Race].Contains(villager));
            }

            Races[villager.Race].Add(villager);
        }

        /// <summary>
        /// Uses the villager's current Profession, so it must name the list the villager is
        /// actually in. The removed event fires before the changed event.
        /// </summary>
        public void Unregister(Villager villager)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(Villagers.ContainsKey(villager.Id));
            }

            Villagers.Remove(villager.Id);
            UnregisterRace(villager);
            RemoveFromProfession(villager, villager.Profession);
            villagerRemovedSubject.OnNext(villager);
            villagersChangedSubject.OnNext(Unit.Default);
        }

        private void UnregisterRace(Villager villager)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(Races[villager.Race].Contains(villager));
            }

            Races[villager.Race].Remove(villager);
        }

        /// <summary>
        /// Reports WorkerAssigned on every call, including the default profession and plain
        /// registration.
        /// </summary>
        private void AddToProfession(Villager villager, string profession)
        {
            if (!Professions.ContainsKey(profession))
            {
                Professions.Add(profession, new List<Villager>());
            }

            Professions[profession].Add(villager);
            Serviceable.GameBlackboardService.WorkerAssigned.OnNext(Serviceable.Settings.GetProfessionModel(profession));
        }

        /// <summary>
        /// The indexer throws if the profession never had a list. The event fires only when the
        /// villager really was in the list.
        /// </summary>
        private void RemoveFromProfession(Villager villager, string profession)
        {
            if (Professions[profession].Remove(villager))
            {
                Serviceable.GameBlackboardService.WorkerUnassigned.OnNext(Serviceable.Settings.GetProfessionModel(profession));
            }
        }

        public int GetDefaultProfessionAmount()
        {
            if (!Professions.ContainsKey(DefaultProfession))
            {
                return 0;
            }

            return Professions[DefaultProfession].Count;
        }

        public int GetRaceAmount(string race)
        {
            return Races[race].Count;
        }

        /// <summary>
        /// Villagers already moving to a workplace are not counted as idle, the same rule
        /// CanBeAssignedProfession uses.
        /// </summary>
        public int GetDefaultProfessionAmount(string race)
        {
            return Races[race].Count((Villager v) => v.Profession == DefaultProfession && !v.state.inWorkplaceTransition);
        }

        public int GetHomelessAmount()
        {
            return Villagers.Values.Count((Villager v) => !v.HaveHouse());
        }

        public int GetHomelessAmount(string race)
        {
            return Races[race].Count((Villager v) => !v.HaveHouse());
        }

        /// <summary>
        /// Takes the idle, non-transitioning villager of the race with the lowest score, where a
        /// lower score means more available. LINQ orderby is stable, so ties keep list order. The
        /// result is null if nobody fits; in debug builds the assertion reports that case first.
        /// </summary>
        public Villager GetDefaultProfessionVillager(string race, ProductionBuilding building)
        {
            Villager villager = (from v in Races[race]
                                 where v.Profession == DefaultProfession && !v.state.inWorkplaceTransition
                                 orderby workersPriorityCalculator.GetFreeWorkersSortingOrder(v, building)
                                 select v).FirstOrDefault();
            if (DebugModes.Assertions)
            {
                Assert.IsNotNull(villager, "Can't find any " + DefaultProfession + " from race " + race + "!");
            }

            return villager;
        }

        public Villager SpawnNewVillager(RaceModel race)
        {
            // Uses the resting hook of the first hearth; First() throws if no hearth exists.
            Pose hook = Serviceable.BuildingsService.Hearths.Values.First().GetHookFor(AnimHookType.Resting);
            return SpawnNewVillager(race, hook.position, hook.rotation);
        }

        public Villager SpawnNewVillager(RaceModel race, Vector3 position, Quaternion rotation)
        {
            return SpawnVillagerAt(race, position, rotation);
        }

        private Villager SpawnVillagerAt(RaceModel race, Vector3 position, Quaternion rotation)
        {
            // The random sex chooses the prefab and is then stored on the state.
            bool is_male = RNG.Bool();
            Villager villager = UnityEngine.Object.Instantiate(race.GetPrefabFor(is_male));
            villager.transform.position = position;
            villager.transform.rotation = rotation;
            // Race and sex are written before SetUp so it can read them.
            villager.state.race = race.Name;
            villager.state.isMale = is_male;
            villager.SetUp();
            ApplyInitialEffects(villager);
            newVillagerSubject.OnNext(villager);
            return villager;
        }

        /// <summary>
        /// Global villager perks held in the effects state are applied to newcomers too.
        /// </summary>
        private void ApplyInitialEffects(Villager newVillager)
        {
            foreach (string villagersGlobalPerk in Serviceable.StateService.Effects.villagersGlobalPerks)
            {
                newVillager.ApplyOtherPerk(Serviceable.Settings.GetVillagerPerk(villagersGlobalPerk));
            }
        }

        /// <summary>
        /// Shuffles a copied list and kills the first amount entries. With assertions off, an
        /// amount above the villager count throws ArgumentOutOfRangeException.
        /// </summary>
        public void KillVillagers(int amount, VillagerLossType type, string reasonKey)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(VillagerCount >= amount, $"Can't kill {amount} villagers - only {VillagerCount} alive");
            }

            var list = Villagers.Values.ToList().Shuffle();
            for (int i = 0; i < amount; i++)
            {
                list[i].Die(type, reasonKey, showDying: true, 25f, null);
            }
        }

        public void KillVillagers(string race, int amount, VillagerLossType type, string reasonKey)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(GetRaceAmount(race) >= amount, $"Can't kill {amount} {race} - only {GetRaceAmount(race)} alive");
            }

            // Kills the first amount entries of the shuffled race list; an amount above the race
            // count fails on the index.
            List<Villager> list = Races[race].ShuffleToNew();
            for (int i = 0; i < amount; i++)
            {
                list[i].Die(type, reasonKey, showDying: true, 25f, null);
            }
        }

        /// <summary>
        /// The key check comes first so GetVillager is never called for an unknown id.
        /// </summary>
        public bool IsAlive(int id)
        {
            return Villagers.ContainsKey(id) && GetVillager(id).state.isAlive;
        }

        /// <summary>
        /// Assignable only if the villager is alive, holds the default profession model and is not
        /// already moving to a workplace.
        /// </summary>
        public bool CanBeAssignedProfession(int id)
        {
            if (!IsAlive(id))
            {
                return false;
            }

            Villager villager = GetVillager(id);
            if (villager.professionModel != Serviceable.Settings.DefaultProfession)
            {
                return false;
            }

            if (villager.state.inWorkplaceTransition)
            {
                return false;
            }

            return true;
        }
    }
}
