/*
 * Saved state of a hearth: fire status, fuel, workers, corruption and active sacrifice slots.
 * Json.NET rebuilds it through the private constructor.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Rendania.Model;

namespace Rendania.Buildings
{
    [Serializable]
    public class HearthState : ProductionBuildingState
    {
        public bool isUsingFire;
        public bool wasIgnited;
        public float burningTimeLeft;
        public Good lastFuel;
        public bool stopSacrificeAfterStorm;

        public int[] workers;
        public float corruption;
        public int hubIndex = -1;

        /// <summary>
        /// One slot per model sacrifice recipe, in the same order; null means the recipe is off.
        /// </summary>
        public HearthSacrificeEffectState[] activeSacrificeRecipes;

        [JsonConstructor]
        private HearthState() {}

        public HearthState(HearthModel model, int id, int rotation, Good[] requiredGoods, bool stopSacrificeAfterStorm) : base(model, id, rotation, requiredGoods)
        {
            this.stopSacrificeAfterStorm = stopSacrificeAfterStorm;
            // One slot per workplace; the default zero marks an empty slot.
            workers = new int[model.workplaces.Length];
            activeSacrificeRecipes = new HearthSacrificeEffectState[model.sacrificeRecipes.Length];

            burningTimeLeft = model.initialBurningTime;
            isUsingFire = true;
            // wasIgnited starts true while fuel is already burning, so no ignition event fires for
            // the opening fire.
            wasIgnited = true;
            burningTimeLeft = model.initialBurningTime;
        }
    }

    public class HearthSacrificeEffectState
    {
        /// <summary>
        /// Fraction of a good owed but not yet paid; whole units are taken on each update.
        /// </summary>
        public float unpaidCost;
        public int level;
    }
}
