/*
 * Tracks the blight cysts on one building. It pairs scene cyst objects with per-cyst state records
 * by index and keeps the count of active cysts in the shared state. It also publishes spawn,
 * removal and burn events on the game blackboard. SetUp must run first, because every other member
 * reads the building and state it stores. Cysts are opened at random among the inactive ones. A
 * villager then claims one active, unclaimed cyst by writing its id into that record's fighter
 * field, and later calls find the cyst again by scanning for that id, which returns the first
 * match.
 */
using Rendania.Characters.Villagers;
using Rendania.Model;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings {
    
    public class BuildingBlight : GameMB {

        /// <summary>
        /// Scene cysts, where cysts[i] pairs with state.cysts[i]. SetUpCysts indexes this array up
        /// to the state length, so it must be at least that long.
        /// </summary>
        [SerializeField] private BlightCyst[] cysts;

        private Building building;
        private BlightState state;

        public int Id => building.Id;
        public Building Owner => building;

        public void SetUp(Building building, BlightState state) {
            this.building = building;
            this.state = state;
            SetUpCysts();
        }

        private void SetUpCysts() {
            // i is declared outside the loop so that, once the loop ends, the number of objects
            // set up reaches HideRest.
            var i = 0;
            for (; i < state.cysts.Length; i++) {
                cysts[i].SetUp(state.cysts[i]);
            }
            this.HideRest(cysts, i);
        }

        public void AddCysts(int cysts) {
            if (DebugModes.Assertions) {
                Assert.IsTrue(GetInactiveCysts() >= cysts);
            }
            if (DebugModes.DeepLogs) {
                Log.Info($"[Blight] Activate {cysts} in {Owner}");
            }
            // activeCysts is a plain count, kept apart from the per-record active flags that the
            // random picks read.
            state.activeCysts += cysts;
            ShowNewCysts(cysts);
        }

        private void ShowNewCysts(int amount) {
            for (var i = 0; i < amount; i++) {
                ShowNewCyst(
                    GetCyst(GetRandomCystIndexToOpen())
                );
            }
        }

        private int GetRandomCystIndexToOpen() {
            // Starts at a random index and walks the records circularly, so each one is checked
            // once. For example, with 5 records and point 3, the order is 3, 4, 0, 1, 2, and the
            // first inactive record wins.
            var point = RNG.Int(0, state.cysts.Length);
            for (var i = 0; i < state.cysts.Length; i++) {
                var index = (i + point) % state.cysts.Length;
                if (!state.cysts[index].active) {
                    return index;
                }
            }
            // Reached only when every record is active.
            throw new Exception($"Cant find any free cyst to OPEN for {Owner}");
        }

        private int GetRandomCystIndexToBurn() {
            // Same circular scan, but a record qualifies only when it is active and its fighter is
            // 0, meaning no villager holds it.
            var point = RNG.Int(0, state.cysts.Length);
            for (var i = 0; i < state.cysts.Length; i++) {
                var index = (i + point) % state.cysts.Length;
                if (state.cysts[index].active && state.cysts[index].fighter == 0) {
                    return index;
                }
            }
            throw new Exception($"Cant find any free cyst to BURN for {Owner}");
        }

        private void ShowNewCyst(BlightCyst cyst) {
            cyst.ActivateCyst();
            GameMB.GameBlackboardService.OnBlightCystSpawned.OnNext(cyst);
        }

        public int GetActiveCysts() {
            return state.activeCysts;
        }
        
        public int GetInactiveCysts() {
            return state.cysts.Length - state.activeCysts;
        }

        public BlightCyst GetCyst(int index) {
            return cysts[index];
        }

        public CystState GetCystState(int index) {
            return state.cysts[index];
        }

        public BlightCyst GetCyst(CystState cystState) {
            // Maps a record back to its object by reference lookup. A record that is not in the
            // array gives IndexOf -1, and the indexer then throws.
            return cysts[Array.IndexOf(state.cysts, cystState)];
        }

        /// <summary>
        /// Claims a random active, unclaimed cyst for the villager. It throws when
        /// GetFreeToBurnCysts would return 0.
        /// </summary>
        public void LockCystFor(Villager villager) {
            GetCystState(GetRandomCystIndexToBurn()).fighter = villager.Id;
        }

        public void ReleaseCystFor(Villager villager) {
            // Throws if the villager holds no cyst.
            GetCystStateFor(villager).fighter = 0;
        }
        
        public void CystBurned(Villager villager) {
            CystBurned(GetCyst(GetCystStateFor(villager)));
        }
        
        private void CystBurned(BlightCyst cyst) {
            if (DebugModes.Assertions) {
                Assert.IsTrue(state.activeCysts > 0);
            }
            // Decrements the count, burns the object, then raises the removed event followed by
            // the burned event.
            state.activeCysts -= 1;
            cyst.Burn();
            DispatchRemovedEvents(cyst, true);
        }

        public CystState GetCystStateFor(Villager villager) {
            foreach (var cyst in state.cysts) {
                if (cyst.fighter == villager.Id) {
                    return cyst;
                }
            }
            throw new Exception($"Can't find cyst locked for {villager}");
        }

        public Pose GetAnimHookToBurn(Villager villager) {
            return GetCyst(GetCystStateFor(villager)).GetAnimHook(building);
        }

        public int GetFreeToBurnCysts() {
            return state.cysts.Count(c => c.active && c.fighter == 0);
        }

        public void TransferCysts() {
            // Raises only a removed event, not a burned one, for each active cyst. It then hands
            // the active count to BlightService; the local count is not reset here.
            for (var i = 0; i < state.cysts.Length; i++) {
                if (state.cysts[i].active) {
                    DispatchRemovedEvents(cysts[i]);
                }
            }
            GameMB.BlightService.TransferCysts(Owner, GetActiveCysts());
        }

        private void DispatchRemovedEvents(BlightCyst cyst, bool wasBurned = false) {
            GameMB.GameBlackboardService.OnBlightCystRemoved.OnNext(cyst);
            if (wasBurned) {
                GameMB.GameBlackboardService.OnBlightCystBurned.OnNext(cyst);
            }
        }

        public void ForceAllCystsRemoval() {
            // Zeroes the count and burns every scene object, including unused ones, without
            // raising any blackboard events.
            state.activeCysts = 0;
            foreach (var cyst in cysts) {
                cyst.Burn();
            }
        }

        private void EditorSetUp() {
            this.EnsureArray(ref cysts);
        }
    }
}
