/*
 * Lists every burnable good in slots, either in settings order or, when moving recipes is enabled
 * in client prefs, by descending hearth priority. Each slot gets OnPrioChanged as its callback;
 * that callback rebuilds all slots and plays a particle on the moved fuel's new slot to show which
 * way it went.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings.UI
{
    public class HearthFuelsPanel : GameMB
    {
        [SerializeField] private List<HearthFuelSlot> slots;

        public void SetUp()
        {
            SetUpSlots();
        }

        private void SetUpSlots()
        {
            var index = 0;
            foreach (var fuel in GetOrderedFuels())
                GetOrCreate(slots, index++).SetUp(fuel, OnPrioChanged);

            HideRest(slots, index);
        }

        private GoodModel[] GetAllFuels()
        {
            return MB.Settings.Goods.Where(g => g.canBeBurned).ToArray();
        }

        private void OnPrioChanged(GoodModel good)
        {
            // The old index is read before the rebuild, from the slot order still on screen, and
            // the new index comes from the reordered list.
            var oldIndex = slots.FindIndex(r => r.Model == good);
            SetUpSlots();
            var newIndex = Array.IndexOf(GetOrderedFuels().ToArray(), good);

            // For example, a fuel moved from slot 3 to slot 1 plays the moved-right particle on
            // slot 1, and an unchanged position plays none.
            if (oldIndex > newIndex)
                slots[newIndex].ShowMovedRightParticle();

            if (oldIndex < newIndex)
                slots[newIndex].ShowMovedLeftParticle();
        }

        private IEnumerable<GoodModel> GetOrderedFuels()
        {
            if (!MB.ClientPrefsService.MovingRecipesEnabled.Value)
                return MB.Settings.Goods.Where(g => g.canBeBurned);

            return MB.Settings.Goods.Where(g => g.canBeBurned)
                .OrderByDescending(fuel => HearthService.GetPriority(fuel.Name));
        }

        private void EditorSetUp()
        {
            EnsureArray(slots, out slots);
        }
    }
}
