/*
 * Scores how suitable an idle villager is for a building, where lower is better. The score is a
 * break factor of 0 to 5, from needs phase and break progress, plus a distance factor of 0 to 3
 * from distance to the entrance. Example: a consuming villager (3) 25 metres away (2) scores 5.
 */
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using UnityEngine;

namespace Rendania.Services
{
    public class WorkersPriorityCalculator : Serviceable
    {
        public int GetFreeWorkersSortingOrder(Villager v, ProductionBuilding building)
        {
            return GetBreakFactor(v) + GetDistanceFactor(GetDistanceTo(v, building));
        }

        /// <summary>
        /// Checks run in priority order, so progress 0.9 while consuming gives 4, not 3, and
        /// heading to a provider beats everything.
        /// </summary>
        private int GetBreakFactor(Villager v)
        {
            float breakProgress = TimeToBreakProgress(v);
            if (v.state.needPhase == VillagerNeedsBrain.NeedPhase.GoingToProvider)
            {
                return 5;
            }

            if (breakProgress > 0.8f)
            {
                return 4;
            }

            if (v.state.needPhase == VillagerNeedsBrain.NeedPhase.Consuming)
            {
                return 3;
            }

            if (breakProgress > 0.5f)
            {
                return 2;
            }

            if (breakProgress > 0.25f)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// The dueTime terms cancel in the denominator, leaving the break time. Example: last
        /// fulfilment at 100 and break time 50 give dueTime 150; at GameTime 175 progress is 0.5.
        /// Before dueTime the value is negative, so the break factor is 0.
        /// </summary>
        private float TimeToBreakProgress(Villager v)
        {
            float dueTime = v.state.lastNeedsFulfillment + Serviceable.EffectsService.GetVillagerBreakTime(v);
            return (Serviceable.GameTime - dueTime) / (dueTime + Serviceable.EffectsService.GetVillagerBreakTime(v) - dueTime);
        }

        /// <summary>
        /// Thresholds are strict: exactly 10 metres gives 0, 10.1 gives 1.
        /// </summary>
        private int GetDistanceFactor(float distance)
        {
            if (distance > 30f)
            {
                return 3;
            }

            if (distance > 20f)
            {
                return 2;
            }

            if (distance > 10f)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Straight-line distance, not path length.
        /// </summary>
        private float GetDistanceTo(Villager villager, ProductionBuilding building)
        {
            return Vector3.Distance(villager.Position, building.Entrance);
        }
    }
}
