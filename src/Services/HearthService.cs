/*
 * Stores, in the player's prefs state, which fuels the hearth may burn and a priority number for
 * each fuel. Other services read these values, and GoodsService checks them when deciding whether
 * usable fuel is in stock. When DebugModes.Assertions is on, SetCanBeBurned asserts that the name
 * belongs to a known fuel and that the call really changes that fuel's permission.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model.State;
using UnityEngine.Assertions;

namespace Rendania.Services {
    public class HearthService : GameService, IHearthService {

        public PrefsState PrefsState => Serviceable.StateService.Prefs;

        public bool CanBeBurned(string fuelName) => PrefsState.allowedFuels.Contains(fuelName);

        public void SetCanBeBurned(string fuelName, bool canBeBurned) {
            if (DebugModes.Assertions) {
                // The fuel's name is resolved through the settings and checked against the cached
                // Fuels array, so GoodsService must have loaded before this is called.
                Assert.IsTrue(Serviceable.GoodsService.Fuels.Contains(Serviceable.Settings.GetGood(fuelName)), $"Trying to set {fuelName} to be burned but its not a fuel!");
            }
            if (canBeBurned) {
                if (DebugModes.Assertions) {
                    Assert.IsFalse(PrefsState.allowedFuels.Contains(fuelName), $"{fuelName} is already allowed to burn!");
                }
                PrefsState.allowedFuels.Add(fuelName);
            }
            else if (!canBeBurned) {
                if (DebugModes.Assertions) {
                    Assert.IsTrue(PrefsState.allowedFuels.Contains(fuelName), $"{fuelName} was not allowed to burn in the first place!");
                }
                PrefsState.allowedFuels.Remove(fuelName);
            }
        }

        public int GetPriority(string fuelName) => PrefsState.fuelsPriority[fuelName];

        public void SetPriority(string fuelName, int prio) {
            // The value is written as given, with no range check.
            PrefsState.fuelsPriority[fuelName] = prio;
        }

    }
}
