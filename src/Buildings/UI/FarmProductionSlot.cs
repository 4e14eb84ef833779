/*
 * Shows what one farmer is doing in a farm's production slot. UpdateSlot stores the farm and
 * farmer and binds the base slot to the farmer's id. AdjustToState then picks the first active
 * activity in a fixed order: needs, planting, harvesting, plowing, storing, and otherwise idle.
 * Each Show method turns that activity's phase into one base-class display call: a moving
 * description, a production with good and progress, plain work progress, or a carried good. Every
 * progress value shown comes from the farmer's WorkProgress.
 */
using System;
using UnityEngine;
using Rendania.Buildings;
using Rendania.Model;

namespace Rendania.Buildings.UI
{
    public class FarmProductionSlot : BuildingProductionSlot
    {
        /// <summary>
        /// Assigned only after the null check in UpdateSlot; every Show method and helper below
        /// reads these fields.
        /// </summary>
        Farm farm;
        Characters.Villagers.Farmer farmer;

        public void UpdateSlot(Farm farm, Characters.Villagers.Farmer farmer)
        {
            // When there is no farmer, the slot is hidden and the farm and farmer stored earlier
            // stay as they were.
            if (farmer == null)
            {
                Hide();
                return;
            }

            this.farm = farm;
            this.farmer = farmer;

            // Binding the base slot to the villager id comes before AdjustToState, so the display
            // calls below apply to this farmer.
            SetUp(farmer.Id);
            AdjustToState();
        }

        /// <summary>
        /// The order of the checks decides ties. Needs override any work, and when several phases
        /// are not Idle the earliest check wins: a farmer with both Planting and Storing active
        /// shows planting. The idle display appears only when all four phases are Idle.
        /// </summary>
        void AdjustToState()
        {
            if (IsFulfillngNeeds())
            {
                ShowFulfillingNeeds();
                return;
            }
            if (farmer.Planting != Characters.Villagers.Farmer.PlantingPhase.Idle)
            {
                ShowPlanting();
                return;
            }

            if (farmer.Harvesting != Characters.Villagers.Farmer.HarvestingPhase.Idle)
            {
                ShowHarvesting();
                return;
            }

            if (farmer.Plowing != Characters.Villagers.Farmer.PlowingPhase.Idle)
            {
                ShowPlowing();
                return;
            }
            if (farmer.Storing != Characters.Villagers.Farmer.StoringPhase.Idle)
            {
                ShowStoring();
                return;
            }


            ShowIdling();
        }

        private void ShowPlanting()
        {
            // Only the phases listed here are handled; any other non-Idle planting phase throws
            // NotImplementedException carrying the phase name.
            switch (farmer.Planting)
            {
                case Characters.Villagers.Farmer.PlantingPhase.GoingToField:
                    ShowSimpleMoving(GetMovingToFieldDesc);
                    return;

                case Characters.Villagers.Farmer.PlantingPhase.Planting:
                    // While planting, the product comes from the farmer's current recipe and is
                    // passed through the effects service, so it can differ from the recipe's raw
                    // produced good.
                    ShowProduction(GetProductForm(farmer.GetCurrentRecipe()), GetProgress(), GetPlantingDesc);
                    return;
                default: throw new NotImplementedException(farmer.Planting.ToString());
            }

        }

        private void ShowHarvesting()
        {
            switch (farmer.Harvesting)
            {
                case Characters.Villagers.Farmer.HarvestingPhase.GoingToField:
                    ShowSimpleMoving(GetMovingToFieldDesc);
                    return;

                case Characters.Villagers.Farmer.HarvestingPhase.Harvesting:
                    // While harvesting, the product is read from the field's stored production
                    // state rather than from a recipe.
                    ShowProduction(GetProductForm(farmer.GetCurrentFarmfield()), GetProgress(), GetHarvestingDesc);
                    return;

                case Characters.Villagers.Farmer.HarvestingPhase.GoingToFarm:
                    // On the walk back, the slot shows the good being carried instead of a
                    // progress value.
                    ShowTransportingGood(farmer.CarriedGood, GetMovingBackWithResourceDesc);
                    return;

                default: throw new NotImplementedException(farmer.Planting.ToString());
            }
        }

        private void ShowPlowing()
        {
            switch (farmer.Plowing)
            {
                case Characters.Villagers.Farmer.PlowingPhase.GoingToField:
                    ShowSimpleMoving(GetMovingToFieldDesc);
                    return;

                case Characters.Villagers.Farmer.PlowingPhase.Plowing:
                    // Plowing yields no good, so only progress and a description are shown.
                    ShowWorking(GetProgress(), GetPlowingDesc);
                    return;
                default: throw new NotImplementedException(farmer.Planting.ToString());
            }
        }
        private void ShowStoring()
        {
            switch (farmer.Storing)
            {
                case Characters.Villagers.Farmer.StoringPhase.GoingToFarm:
                    ShowSimpleMoving(GetMovingToStoreDesc);
                    return;

                case Characters.Villagers.Farmer.StoringPhase.ReturningToStorage:
                    ShowTransportingGood(farmer.CarriedGood, GetStoringDesc);
                    return;
                default: throw new NotImplementedException(farmer.Storing.ToString());
            }
        }

        /// <summary>
        /// Turns the recipe's produced good into a Good and lets EffectsService.GetProduction
        /// adjust it for this farm and recipe.
        /// </summary>
        Good GetProductForm(FarmRecipeModel recipe) => GameMB.EffectsService.GetProduction(farm, recipe.producedGood.ToGood(), recipe);
        Good GetProductForm(Farmfield farmfield) => farmfield.state.production.product;

        float GetProgress() => farmer.WorkProgress;

    }
}
