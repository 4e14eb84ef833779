/*
 * Offers every world-map city, plus one entry for each unlocked faction, as a selectable trade
 * town, and tracks the player's picks up to the config's maximum. SetUp builds the full list and
 * fills pooled slots. Each slot reports clicks to OnSlotClicked, which toggles the town in the
 * picked list, and polls ShouldBeInteractable so it locks once the limit is reached. SetLayout
 * restores a saved selection, drops entries whose field or faction no longer exists, and rebuilds
 * the slots.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model.Configs.CustomGame;
using Rendania.Model.State.CustomGames;
using Rendania.View;
using UnityEngine;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class CustomGameTradeTownsPanel : MB
    {
        [SerializeField] private SimpleVerticalResizer resizer;
        [SerializeField] private List<CustomGameTradeTownSlot> slots;


        CustomGameConfig Config => Settings.customGameConfig;

        List<CustomGameTradeTownData> all = new();
        List<CustomGameTradeTownData> picked = new();


        public void SetUp()
        {
            PrepareAll();
            SetUpSlots();
        }

        private void PrepareAll()
        {
            all = GetAllFields();
        }

        private List<CustomGameTradeTownData> GetAllFields()
        {
            var list = WorldStateService.Cities.Values
                .Select(cs => new CustomGameTradeTownData
                {
                    field = cs.field,
                }).ToList();

            // Each faction is inserted at index 1, so faction entries follow the first city in
            // reverse unlock order. For example, unlocking A then B gives [city0, B, A, city1,
            // ...].
            foreach (var factionName in MetaStateService.Perks.unlockedFactions)
            {
                list.Insert(1, new()
                {
                    field = Constants.Vector3IntZero,
                    faction = factionName
                });
            }

            return list;
        }

        private void SetUpSlots()
        {
            // After the loop, i is the number of towns shown. The resizer sizes the list to it,
            // and HideRest hides the pooled slots beyond it.
            int i = 0;
            foreach (var town in all)
            {
                this
                    .GetOrCreate(slots, i++)
                    .SetUp(town, IsPicked(town), OnSlotClicked, ShouldBeInteractable);
            }

            resizer.Resize(i);
            this.HideRest(slots, i);
        }

        private bool IsPicked(CustomGameTradeTownData town)
        {
            // List.Contains is used here, so matching a restored pick against an entry in the full
            // list depends on how CustomGameTradeTownData defines equality.
            return picked.Contains(town);
        }

        private void OnSlotClicked(CustomGameTradeTownData town)
        {
            if (IsPicked(town))
            {
                picked.Remove(town);
            }
            else
            {
                picked.Add(town);
            }
        }

        private bool ShouldBeInteractable(CustomGameTradeTownData town)
        {
            // For example, with maxTradeTowns at 3 and three towns picked, only those three slots
            // stay clickable, so the player can unpick but not add.
            return IsPicked(town) || picked.Count < Config.maxTradeTowns;
        }

        public List<CustomGameTradeTownData> GetTradeTowns()
        {
            // A copy is returned, so changes made by the caller do not reach the panel's
            // selection.
            return picked.ToList();
        }


        public void SetLayout(List<CustomGameTradeTownData> tradeTowns)
        {
            picked = tradeTowns.Where(IsValidField).ToList();
            SetUpSlots();
        }

        bool IsValidField(CustomGameTradeTownData town)
        {
            // Faction entries carry the zero field, so they pass this check only when a city
            // exists at that position.
            if (!WorldStateService.Cities.ContainsKey(town.field))
                return false;
            if (town.faction.IsNone())
                return true;
            return Settings.ContainsFaction(town.faction);
        }


        #region Editor

        private void EditorSetUp()
        {
            this.EnsureComponent(resizer, out resizer);
            this.EnsureArray(slots, out slots);
        }

        #endregion
    }
}
