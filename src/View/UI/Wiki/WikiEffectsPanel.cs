/*
 * Shows the wiki's effects category: every distinct effect offered by the season rewards of the
 * biomes that can be picked, with a preview of the picked effect. Unlocked effects come first by
 * name, then locked ones by unlock level. The effect query is built once in OnStart. Each show
 * fills one slot per effect and picks the previously shown effect again. A pick returns through
 * the slot's callback into Pick, which moves the highlight and fills the preview.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.View.UI.Wiki
{
    public class WikiEffectsPanel : WikiCategoryPanel
    {
        [SerializeField] private WikiEffectPreview preview;
        [SerializeField] private List<WikiEffectSlot> slots;

        private WikiEffectSlot current;
        private IEnumerable<EffectModel> effects;

        protected override void OnStart()
        {
            PrepareEffects();
        }

        private void PrepareEffects()
        {
            effects = GetAllUniqueCornerstones(GetAllPlayableBiomes());
        }
    
        private BiomeModel[] GetAllPlayableBiomes()
        {
            return MB.Settings.biomes.Where(b => b.canBePicked).ToArray();
        }

        private IEnumerable<EffectModel> GetAllUniqueCornerstones(BiomeModel[] biomes)
        {
            // These LINQ queries are deferred, so lock state and order are evaluated again each
            // time SetUpSlots enumerates them during a show.
            var all = biomes
                .SelectMany(b => b.seasons.SeasonRewards
                    .SelectMany(sr => sr.effectsTable.GetAllEffects()))
                .Distinct();

            var unlocked = all
                .Where(IsUnlocked)
                .OrderBy(b => b.DisplayName);
            var locked = all
                .Where(IsLocked)
                .OrderBy(GetUnlockLevel);

            return unlocked.Concat(locked);
        } 
        
        private bool IsLocked(EffectModel effect) => !MB.MetaConditionsService.IsUnlocked(effect);

        private bool IsUnlocked(EffectModel effect) => MB.MetaConditionsService.IsUnlocked(effect);

        private int GetUnlockLevel(EffectModel effect)
        {
            int unlockAt = MB.MetaConditionsService.GetUnlockLevel(effect);

            // Levels of zero or less sort after all others.
            if (unlockAt <= 0)
                return int.MaxValue;

            return unlockAt;
        }

        protected override void OnShow()
        {
            SetUpSlots();
            EnsureAnyPick();
        }

        private void SetUpSlots()
        {
            int i = 0;

            // Relies on OnStart having set effects. No filter is applied here, so every effect
            // gets a slot.
            foreach (var effect in effects)
                GetOrCreate(slots, i++).SetUp(effect, Pick);

            HideRest(slots, i);
        }

        /// <summary>
        /// Picks the first slot on the first show; later shows keep the earlier effect, whose slot
        /// may have moved since an unlock.
        /// </summary>
        private void EnsureAnyPick()
        {
            var effect = current?.Effect;
            current?.Unhilight();
            // Clearing current first lets Pick act even when the same slot object comes back,
            // since slots are reused for other effects.
            current = null;
            Pick(slots.FirstOrDefault(s => effect != null && s.Effect == effect) ?? slots.First());
        }
        
        private void Pick(WikiEffectSlot slot)
        {
            if (slot == current)
                return;

            current?.Unhilight();
            current = slot;
            current.Highlight();
            preview.Show(current.Effect);
        }

        #region Editor
        private void EditorSetUp()
        {
            EnsureComponent(preview, out preview, "Content/Preview");
            EnsureArray(slots, out slots);
        }
        #endregion
    }
}
