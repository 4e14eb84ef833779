/*
 * Once the game is ready, a new (not loaded) game spawns the races listed as initial villagers in
 * the conditions. The list is then cleared, and a firekeeper is assigned if the first hearth has
 * no workers.
 */
using Rendania.Buildings;
using System.Linq;

namespace Rendania.Controller.Villagers
{
    public class InitialVillagersController : GameMB
    {
        void Start()
        {
            CallWhenGameReady(Spawn);
        }

        void Spawn()
        {
            if (GameController.WasLoaded)
                return;
            if (StateService.Conditions.initialVillagers.Count == 0)
                return;

            SpawnVillagers();
            AssignFirekeeper();
        }

        private static void SpawnVillagers()
        {
            foreach (var villagerKey in StateService.Conditions.initialVillagers)
                VillagersService.SpawnNewVillager(MB.Settings.GetRace(villagerKey));
            // Clearing the list stops the same villagers from being spawned again if Spawn runs
            // later.
            StateService.Conditions.initialVillagers.Clear();
        }

        void AssignFirekeeper()
        {
            // Uses the first hearth in the collection and throws if there is none.
            var hearth = BuildingsService.Hearths.Values.First();
            if (hearth.CountWorkers() == 0)
                VillagersService.SetProfession(GetBestFirekeeper(), hearth.model.profession.Name, hearth, 0, false);
        }

        /// <summary>
        /// Picks the villager whose race has the highest order value; First throws if there are no
        /// villagers.
        /// </summary>
        Characters.Villagers.Villager GetBestFirekeeper()
            => VillagersService.Villagers.Values
                .OrderByDescending(v => v.raceModel.order)
                .First();
    }
}
