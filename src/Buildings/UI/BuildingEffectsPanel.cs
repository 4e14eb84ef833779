/*
 * Lists the non-hidden perks whose effect has an impact on the shown building's model, one slot
 * per perk. The panel is unlocked only when the building is finished and at least one slot is
 * active.
 */
using Rendania.Model;
using Rendania.Model.State;
using Rendania.View;
using Rendania.View.HUD.Perks;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Rendania.Model.Effects;

namespace Rendania.Buildings.UI
{
    public class BuildingEffectsPanel : GameMB
    {
        [SerializeField] private ActivationLock activation;
        [SerializeField] private List<PerkSlot> slots;

        [Header("Optional")]
        [SerializeField] private EffectsPanelHeightManager heightManager;

        private Building building;

        public void SetUp(Building building)
        {
            this.building = building;
            // Slots are filled before the activation is decided, because ShouldBeActive looks at
            // the slots' active state.
            UpdateSlots();
            SetUpActivation(building);
        }

        private void SetUpActivation(Building building)
        {
            activation.SwitchLock(this, !ShouldBeActive(building));
        }

        public bool ShouldBeActive(Building building)
        {
            if (!building.BuildingState.finished)
                return false;

            return slots.Any(s => s.ActiveSelf);
        }

        private void UpdateSlots()
        {
            int i = 0;
            // The loop variable holds a PerkState, not a name. i counts only the perks that are
            // displayed.
            foreach (var name in GameMB.StateService.Effects.perks.Values)
            {
                if (ShouldDisplay(name))
                {
                    this.GetOrCreate(slots, i++).SetUp(name);
                }
            }

            this.HideRest(slots, i);
            // The height manager is optional. It is resized to the number of slots actually shown.
            if (heightManager != null)
                heightManager.Resize(building, i);
        }

        private bool ShouldDisplay(PerkState perk)
        {
            return !perk.hidden && MB.Settings.GetEffect(perk.name).HasImpactOn(building.BuildingModel);
        }

        protected virtual void EditorSetUp()
        {
            this.EnsureArray(slots, out slots);

            this.EnsureComponent(activation, out activation);
        }
    }
}
