/*
 * Removes up to amount relics that carry the tag, taking relics active in the world first. OnApply
 * shuffles the tagged relics from the buildings service and removes them with Remove(false). If
 * fewer than amount were found, RemoveFromGlades takes the shortfall from relic states stored on
 * glades. It looks up each state's model by name in the settings to check the tag.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model.State;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Effects.Events
{
    [CreateAssetMenu(menuName = "Rendania/Effects/Remove Relics By Tag")]
    public class RemoveRelicsByTagEffectModel : EffectModel
    {
        public ModelTag tag;
        public int amount = 3;

        #region Properties

        public override bool IsPerk => false;

        protected override string FormatedDescription => GetText(description.key, GetAmountText());

        protected override string GetDescriptionInfo => "{0} - amount";

        #endregion

        protected override void OnApply(EffectContextType contextType, int contextId)
        {
            int removed = 0;
            var candidates = FindActiveRelicsToRemove();
            for (var i = 0; i < amount && i < candidates.Count; i++)
            {
                candidates[i].Remove(false);
                removed++;
            }

            // Example: amount 3 with one active tagged relic removes that relic and asks the
            // glades for 2 more. If none are active, all 3 come from glades.
            if (removed < amount)
            {
                RemoveFromGlades(amount - removed);
            }
        }

        private void RemoveFromGlades(int toRemove)
        {
            // Maps each tagged relic state to the glade that holds it, so that after the keys are
            // shuffled each relic can be removed from its own glade's list. Add throws if the same
            // state object is met twice.
            Dictionary<GladeRelicState, GladeState> foundRelics = new();
            foreach (var glade in SO.GladesService.Glades)
            {
                foreach (var relic in glade.relics)
                {
                    bool tagged = SO.Settings.GetRelic(relic.name).relicsTags.Contains(tag);
                    if (tagged)
                    {
                        foundRelics.Add(relic, glade);
                    }
                }
            }
            var shuffledRelics = foundRelics.Keys
                .ToList()
                .Shuffle();
            for (var i = 0; i < toRemove && i < shuffledRelics.Count; i++)
            {
                foundRelics[shuffledRelics[i]].relics.Remove(shuffledRelics[i]);
            }
        }

        private List<Relic> FindActiveRelicsToRemove()
        {
            return SO.BuildingsService.Relics.Values
                .Where((relic) => relic.model.relicsTags.Contains(tag))
                .ToList()
                .Shuffle();
        }

        public override string GetAmountText() => amount.ToString();

        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorCommonNegative;
        public override bool HasImpactOn(BuildingModel building) => false;
    }
}
