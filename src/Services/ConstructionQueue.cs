/*
 * Orders buildings under construction into eleven lists, one per priority from 5 down to -5, and
 * keeps each list sorted by unscaled placement time so earlier placements come first. GetQueueFor
 * picks the list from the building's current priority. A queued building's priority should
 * therefore only change through ChangePriorityTo, which removes, updates and re-adds it.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Services
{
    public class ConstructionQueue : Serviceable
    {
        public const int MaxRange = 5;

        public readonly List<Building>[] priorities;

        public ConstructionQueue()
        {
            // MaxRange on each side plus zero gives 11 lists.
            priorities = new List<Building>[MaxRange * 2 + 1];
            for (int i = 0; i < priorities.Length; i++)
            {
                priorities[i] = new List<Building>();
            }
        }

        public void Add(Building building)
        {
            AddTo(building, GetQueueFor(building));
        }

        void AddTo(Building building, List<Building> queue)
        {
            float placedTime = building.BuildingState.unscaledPlacedTime;
            // When the building was placed right now, the list is empty, or it is not earlier than
            // the last entry, appending keeps the order without a scan.
            if (ShouldBeLast(placedTime, queue))
            {
                queue.Add(building);
            }
            else
            {
                // Inserts before the first later entry, so buildings with equal times keep arrival
                // order. ShouldBeLast was false, so the last entry is later and this loop always
                // finds a slot.
                for (var i = 0; i < queue.Count; i++)
                {
                    if (placedTime < queue[i].BuildingState.unscaledPlacedTime)
                    {
                        queue.Insert(i, building);
                        return;
                    }
                }

                throw new System.Exception();
            }
        }

        bool ShouldBeLast(float placedTime, List<Building> queue)
        {
            return placedTime == Serviceable.GameTimeService.UnscaledTime ||
                queue.Count == 0 ||
                queue.Last().BuildingState.unscaledPlacedTime <= placedTime;
        }

        public void Remove(Building building)
        {
            RemoveFrom(building, GetQueueFor(building));
        }

        public void RemoveFrom(Building building, List<Building> queue)
        {
            queue.Remove(building);
        }

        List<Building> GetQueueFor(Building building)
        {
            // Maps priority p to index 5 - p: priority 2 goes to index 3, priority 5 to index 0
            // and priority -5 to index 10. Values outside -5..5 would fall outside the array.
            int prio = building.BuildingState.constructionPriority * -1;
            return priorities[prio + 5];
        }

        public void ChangePriorityTo(Building building, int newPrio)
        {
            // Clamping keeps the index in range. Remove must run before the priority changes
            // because it finds the list from the old priority.
            newPrio = Mathf.Clamp(newPrio, -5, 5);
            Remove(building);
            building.BuildingState.constructionPriority = newPrio;
            Add(building);
        }
    }
}
