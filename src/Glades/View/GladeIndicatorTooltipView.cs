/*
 * Builds the slot list of a glade tooltip, with one slot for each distinct item. SetUpSlots walks
 * the deposits, springs, ore, grass fields, rewards, buildings and relics in that order. It reuses
 * or creates slots by a running index and hands the rest to HideRest. Each SetUpAs method fills a
 * slot with the item's text, icon, color and the count of entries that share its name. It then
 * records the name in shownObjects so later duplicates are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Model.State;
using UnityEngine;

namespace Rendania.Glades.View
{
    public class GladeIndicatorTooltipView : GameMB
    {
        [SerializeField] private Sprite grassIcon;
        [SerializeField] private List<GladeIndicatorSlot> slots;
        /// <summary>
        /// Holds the names already given a slot in the current pass and is cleared at the start of
        /// each pass. One set serves all categories, so a name that appears in two categories gets
        /// a slot only in the first.
        /// </summary>
        private HashSet<string> shownObjects = new HashSet<string>();
        private GladeState glade;

        public void SetUp(GladeState glade)
        {
            this.glade = glade;
            SetUpSlots(glade);
        }

        /// <summary>
        /// Hides only for the glade it last showed, so a late hide call for an earlier glade leaves
        /// the current one visible.
        /// </summary>
        public void Hide(GladeState glade)
        {
            if (this.glade != glade)
            {
                return;
            }
            
            SetActive(false);
        }

        private void SetUpSlots(GladeState glade)
        {
            // Index of the next slot. Each shown item advances it, so slots fill in category
            // order.
            var cur = 0;
            
            shownObjects.Clear();
            
            foreach (var deposit in glade.deposits)
            {
                if (shownObjects.Contains(deposit.model))
                {
                    continue;
                }
                
                SetUpAsDeposit(this.GetOrCreate(slots, cur++), MB.Settings.GetResourceDeposit(deposit.model));
            }
            
            foreach (var spring in glade.springs)
            {
                if (shownObjects.Contains(spring.model))
                {
                    continue;
                }
                SetUpAsSpring(this.GetOrCreate(slots, cur++), MB.Settings.GetSpring(spring.model));
            }

            foreach (var ore in glade.ore)
            {
                if (shownObjects.Contains(ore.model))
                {
                    continue;
                }
                SetUpAsOre(this.GetOrCreate(slots, cur++), MB.Settings.GetOre(ore.model));
            }

            // Grass is counted by field type rather than by name. If any glade field is Grass, one
            // slot shows the total, for example x4 for four grass fields.
            var grassAmount = glade.fields.Count(f => MapService.GetField(f).Type == FieldType.Grass);

            if (grassAmount > 0)
            {
                this.GetOrCreate(slots, cur++).SetUp(GetText("GameUI_GladeTooltip_Grass"),
                    grassIcon, MB.Settings.DepositGladeColor, grassAmount);
            }

            foreach (var reward in glade.rewards)
            {
                if (shownObjects.Contains(reward.name))
                {
                    continue;
                }
                SetUpAsReward(this.GetOrCreate(slots, cur++), MB.Settings.GetEffect(reward.name));
            }

            foreach (var building in glade.buildings)
            {
                if (shownObjects.Contains(building.name))
                {
                    continue;
                }
                SetUpAsBuilding(this.GetOrCreate(slots, cur++), MB.Settings.GetBuilding(building.name));
            }

            // Relics are sorted by their model's danger level as an int, ascending, and blocked
            // relics are skipped. The count shown on the slot still includes blocked relics of the
            // same name.
            foreach (var relic in glade.relics.OrderBy(r => GetRelicOrder(r.name)))
            {
                if (shownObjects.Contains(relic.name) || relic.blocked)
                {
                    continue;
                }
                SetUpAsRelic(this.GetOrCreate(slots, cur++), MB.Settings.GetRelic(relic.name));
            }

            this.HideRest(slots, cur);
        }

        private void SetUpAsDeposit(GladeIndicatorSlot slot, ResourceDepositModel model)
        {
            // Counts every deposit entry with this model name, so three entries of one deposit
            // give a single slot marked x3.
            slot.SetUp(GetDepositText(model), model.Icon, MB.Settings.DepositGladeColor, glade.deposits.Count(d => d.model == model.Name));
            shownObjects.Add(model.Name);
        }

        private void SetUpAsSpring(GladeIndicatorSlot slot, SpringModel model)
        {
            slot.SetUp(model.displayName.Text, model.Icon, MB.Settings.SpringGladeColor, glade.springs.Count(d => d.model == model.Name));
            shownObjects.Add(model.Name);
        }

        private void SetUpAsOre(GladeIndicatorSlot slot, OreModel model)
        {
            slot.SetUp(model.displayName.Text, model.Icon, MB.Settings.OreGladeColor, glade.ore.Count(d => d.model == model.Name));
            shownObjects.Add(model.Name);
        }

        private void SetUpAsReward(GladeIndicatorSlot slot, EffectModel model)
        {
            slot.SetUp(model.Description, model.GetIcon(), MB.Settings.RewardGladeColor,
                glade.rewards.Count(r => r.name == model.Name));
            shownObjects.Add(model.Name);
        }

        private void SetUpAsBuilding(GladeIndicatorSlot slot, BuildingModel model)
        {
            slot.SetUp(model.displayName.Text, model.icon, MB.Settings.RewardGladeColor,
                glade.buildings.Count(b => b.name == model.Name));
            shownObjects.Add(model.Name);
        }

        private void SetUpAsRelic(GladeIndicatorSlot slot, RelicModel model)
        {
            slot.SetUp(model.displayName.Text, model.icon, GetColorFor(model),
                glade.relics.Count(r => r.name == model.Name));
            shownObjects.Add(model.Name);
        }

        /// <summary>
        /// Danger wins over negative, and any other relic uses the reward color.
        /// </summary>
        private Color GetColorFor(RelicModel model)
        {
            if (model.IsDangerous)
            {
                return MB.Settings.DangerousThreatGladeColor;
            }
            if (model.IsNegative)
            {
                return MB.Settings.ThreatGladeColor;
            }

            return MB.Settings.RewardGladeColor;
        }

        /// <summary>
        /// Shows the same total twice, as full over full. For example, 2 base charges plus a bonus
        /// of 1 reads "3/3" after the name.
        /// </summary>
        private string GetDepositText(ResourceDepositModel model) =>
            $"{model.displayName.Text} {GetDepositCharges(model)}/{GetDepositCharges(model)}";

        /// <summary>
        /// Adds the effects service's raw charge bonus for this deposit type to the model's base
        /// charges.
        /// </summary>
        private int GetDepositCharges(ResourceDepositModel model) =>
            model.charges + GameMB.EffectsService.GetRawDepositsChargesBonus(model.type);

        private int GetRelicOrder(string name) => (int)MB.Settings.GetRelic(name).dangerLevel;

        private void EditorSetUp()
        {
            this.EnsureArray(slots, out slots);
        }
    }
}
