/*
 * Colony-wide version of a race slot's counters: on Start it registers a slow update that fills
 * the homeless, total villager and default-profession counters from VillagersService, using the
 * overloads that take no race name.
 */
using UnityEngine;

namespace Rendania.View.HUD
{
    public class RacesStatsHUD : GameMB
    {
        [SerializeField] private CounterInt freeWorkersCounter;
        [SerializeField] private CounterInt homelessCounter;
        [SerializeField] private CounterInt populationCounter;

        private void Start()
        {
            SetUpSlowUpdate(SlowUpdate, true);
        }

        /// <summary>
        /// All three counters are refreshed on the slow update only, not every frame.
        /// </summary>
        private void SlowUpdate()
        {
            homelessCounter.Set(VillagersService.GetHomelessAmount());
            populationCounter.Set(VillagersService.VillagerCount);
            freeWorkersCounter.Set(VillagersService.GetDefaultProfessionAmount());
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(ref freeWorkersCounter, "BuildersIcon/Counter");
            this.EnsureComponent(ref homelessCounter, "HomelessIcon/Counter");
            this.EnsureComponent(ref populationCounter, "PopulationIcon/Counter");
        }
    }
}
