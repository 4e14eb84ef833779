/*
 * Builds a checkbox list of every modifier allowed in custom games, grouped under three category
 * slots (world map, daily and difficulty), and filters it with a search bar and category toggles.
 * SetUp gathers the modifier data, lays out each category header followed by its modifier slots,
 * wires the search bar and refreshes the checkboxes. The picked state lives on the ModifierData
 * objects, so GetPickedModifiers and SetLayout both work on allModifiers. A modifier slot is
 * visible when it has a modifier, its category is on and the current search result contains it.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.View;
using Rendania.WorldMap.ConditionsCreator;
using UnityEngine;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class CustomGameModifiersPanel : WorldMB
    {
        [SerializeField] private ModifiersSearchBar searchBar;
        [SerializeField] private List<ModifierSlot> slots;
        [SerializeField] private List<ModifiersCategorySlot> categorySlots;
        /// <summary>
        /// Latest search result; visibility checks and category toggles filter against it.
        /// </summary>
        List<ModifierData> currentModifiers;
        List<ModifierData> allModifiers;

        public void SetUp()
        {
            PrepareInitialState();
            SetUpSearchBar();
            UpdateSlots();
        }

        public void SetLayout(List<string> modifiers)
        {
            foreach (ModifierData m in allModifiers)
            {
                // A modifier is picked when its effect name is in the list; for example, two
                // effect names pick every modifier using either of them, which can be more than
                // two.
                m.isPicked = modifiers.Contains(m.effect);
            }

            // Clears the search so the list is not left filtered by an earlier query.
            searchBar.ResetSearch();
            UpdateSlots();
        }

        private void PrepareInitialState()
        {
            PrepareAllModifiers();
            PrepareSlots();
        }

        private void PrepareSlots()
        {
            int index = 0;

            // index runs across all three categories, so the modifier slots form one flat list in
            // category order. The category slots sit at fixed positions 0 to 2, which
            // GetCategoryFor relies on.
            PrepareCategory(0, ModifierType.WorldMap, ref index);
            PrepareCategory(1, ModifierType.Daily, ref index);
            PrepareCategory(2, ModifierType.Difficulty, ref index);
        }

        private void PrepareCategory(int index, ModifierType type, ref int modifiersIndex)
        {
            this.GetOrCreate(categorySlots, index).SetUp(type, true, OnCategoryClicked);
            PrepareModifiersSlots(type, ref modifiersIndex);
        }

        private void PrepareModifiersSlots(ModifierType type, ref int index)
        {
            foreach (ModifierData m in allModifiers)
            {
                if (m.type != type)
                {
                    continue;
                }
                
                this.GetOrCreate(slots, index++).SetUp(m);
            }
        }

        private void SetUpSearchBar()
        {
            searchBar.SetUp(allModifiers, ShowModifiers);
        }

        private void PrepareAllModifiers()
        {
            // On a repeated SetUp the existing data is kept and only the picks are cleared, so the
            // slots keep pointing at the same objects.
            if (allModifiers is { })
            {
                allModifiers.ForEach(m => m.isPicked = false);
                return;
            }
            
            allModifiers = new();
            // OrderByDescending on a bool puts positive effects first within each source and keeps
            // the original order otherwise.
            foreach (ModifierModel m in Settings.modifiers.OrderByDescending(m => m.effect.IsPositive))
            {
                if (!m.inCustomMode)
                {
                    continue;
                }

                allModifiers.Add(new ModifierData(m.Name, m.effect.Name, m.isEarlyEffect, m.effect.IsPositive, ModifierType.WorldMap));
            }

            foreach (ChallangeModifierModel m in Settings.challangeModifiers.OrderByDescending(m => m.effect.IsPositive))
            {
                if (!m.inCustomMode)
                {
                    continue;
                }

                allModifiers.Add(new ModifierData(m.Name, m.effect.Name, m.isEarlyEffect, m.effect.IsPositive, ModifierType.Daily));

            }

            // Difficulty modifiers are gathered from every difficulty and de-duplicated, because
            // several difficulties can share one modifier.
            foreach (AscensionModifierModel m in Settings.difficulties.SelectMany(d => d.modifiers).Distinct())
            {
                if (!m.inCustomMode)
                {
                    continue;
                }

                allModifiers.Add(new ModifierData(m.Name, m.effect.Name, m.isEarlyEffect, m.effect.IsPositive, ModifierType.Difficulty));
            }

            currentModifiers = allModifiers;
        }

        private void ShowModifiers(List<ModifierData> modifiers)
        {
            currentModifiers = modifiers;

            foreach (ModifiersCategorySlot slot in categorySlots)
            {
                // A category header shows only when the search result holds at least one modifier
                // of its type.
                slot.SetActive(modifiers.Any(m => m.type == slot.GetModifierType()));
            }

            foreach (ModifierSlot s in slots)
            {
                // A category that is switched off keeps its slots hidden even when they match the
                // search.
                s.SetActive(s.GetModifier() is { } && GetCategoryFor(s.GetModifier().type).IsOn() && modifiers.Contains(s.GetModifier()));
            }
        }

        private void OnCategoryClicked(ModifiersCategorySlot categorySlot)
        {
            foreach (ModifierSlot s in slots)
            {
                // A toggle affects only that category's slots in the current search result; slots
                // outside it stay hidden either way.
                if (s.GetModifier() is null || s.GetModifier().type != categorySlot.GetModifierType() || !currentModifiers.Contains(s.GetModifier()))
                {
                    continue;
                }

                s.SetActive(categorySlot.IsOn());
            }
        }

        public List<ModifierData> GetPickedModifiers()
        {
            return allModifiers.Where(m => m.isPicked).ToList();
        }

        public ModifiersCategorySlot GetCategoryFor(ModifierType type)
        {
            // Maps each type to the category slot position set in PrepareSlots; any other type
            // throws.
            return type switch
            {
                ModifierType.WorldMap => categorySlots[0],
                ModifierType.Daily => categorySlots[1],
                ModifierType.Difficulty => categorySlots[2],
                _ => throw new System.NotImplementedException(type.ToString())
            };
        }

        private void UpdateSlots()
        {
            foreach (ModifierSlot slot in slots)
            {
                // Pooled slots that never got a modifier are skipped.
                if (slot.GetModifier() is null)
                {
                    continue;
                }

                slot.UpdateCheckbox();
            }
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(searchBar, out searchBar, "SearchBar");
            this.EnsureArray(slots, out slots);
            this.EnsureArray(categorySlots, out categorySlots);
        }

    }
}
