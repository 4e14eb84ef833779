/*
 * Holds the list of picked races and drives a pool of race slots, one per race that meta
 * conditions have unlocked. Slots call OnSlotClicked to toggle a race in the list and
 * ShouldBeInteractable to learn whether they may be clicked, which caps picks at
 * Settings.gameplayRaces. GetRaces returns a copy of the picks, and SetLayout replaces them from
 * saved names and redraws the slots.
 */
using Rendania.Model;
using Rendania.Model.Configs.CustomGame;
using Rendania.Services;
using Rendania.View;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rendania.WorldMap.UI.CustomGames {

    public class CustomGameRacesPanel : MB {

        [SerializeField] List<CustomGameRaceSlot> slots;

        List<RaceModel> picked = new List<RaceModel>();


        public void SetUp() {
            ClearPicks();
            SetUpSlots();
        }

        void ClearPicks() {
            picked.Clear();
        }

        void SetUpSlots() {
            // index advances only for unlocked races, so slots fill in order with no gaps.
            // GetOrCreate reuses the slot at each index.
            var index = 0;
            foreach (var model in MB.Settings.Races) {
                if (MB.MetaConditionsService.IsUnlocked(model)) {
                    GetOrCreate(slots, index++)
                          .SetUp(model, IsPicked(model), OnSlotClicked, ShouldBeInteractable);
                }
            }
        }

        bool IsPicked(RaceModel race) {
            return picked.Contains(race);
        }

        void OnSlotClicked(RaceModel model) {
            if (IsPicked(model)) {
                picked.Remove(model);
            } else {
                picked.Add(model);
            }
        }

        bool ShouldBeInteractable(RaceModel model) {
            // A picked race stays clickable so it can be deselected. With gameplayRaces 3 and
            // three races picked, every unpicked slot returns false until one is removed.
            return IsPicked(model) || picked.Count < MB.Settings.gameplayRaces;
        }

        public List<RaceModel> GetRaces() {
            // Returns a copy, so callers cannot change the panel's pick list.
            return picked.ToList();
        }

        public void SetLayout(List<string> races) {
            // Saved names are turned back into models through Settings.GetRace, and the slots are
            // then rebuilt so their toggles match.
            picked = races
                .Select(MB.Settings.GetRace)
                .ToList();
            SetUpSlots();
        }

        void EditorSetUp() {
            this.EnsureArray(ref slots);
        }

    }

}
