/*
 * Shows a hearth's hub progress: the current tier name, each hub tier's effect dimmed until it is
 * reached, and the requirements of the next tier with counts of what lies in the hearth's range.
 * SetUp stores the hearth and runs texts, effect slots, requirement slots and height in turn, and
 * SlowUpdate repeats the same four steps on a desynced slow tick once a hearth is set. A hubIndex
 * of -1 means no tier is reached yet, and the last reachable tier is set by the unlocked meta hubs
 * rather than by the length of the tier list.
 */
using System.Collections.Generic;
using Rendania.Model.Configs;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public class HearthHubPanel : GameMB
    {
        private HubsConfig Config => MB.Settings.hubsConfig;

        [Header("Settings")]
        [SerializeField] float defaultHeight = 270f;
        [SerializeField] float lockedHeight = 290f;

        [SerializeField] TMP_Text currentText;
        [SerializeField] TMP_Text nextLockedText;
        [SerializeField] TMP_Text requirmentsText;

        [SerializeField] GameObject effectsParent;
        [SerializeField] List<EffectSlot> effects;

        [SerializeField] List<HubRequirementSlot> requirments;

        [Header("Colors")]
        [SerializeField] Color defaultFrame;

        private Hearth hearth;


        void Start()
        {
            // This is registered once, and the callback does nothing until SetUp has supplied a
            // hearth.
            SetUpSlowUpdate(SlowUpdate, slightDesync: true);
        }


        public void SetUp(Hearth hearth)
        {
            this.hearth = hearth;
            SetUpTexts();
            SetUpEffectsSlots();
            SetUpRequirments();
            SetUpHeight();
        }

        private void SetUpTexts()
        {
            currentText.text = GetText("GameUI_HearthPanel_Hub_Current_Header",
                IsFirstTierReached() ? GetCurrentTier().displayName.Text : "-");
            // The locked note shows only when the highest unlocked hub is reached but settings
            // still hold further tiers.
            nextLockedText.SetActive(IsNextLevelLocked());
        }

        private void SetUpEffectsSlots()
        {
            int index = 0;
            foreach (var tier in MB.Settings.hubsTiers)
                SetUpEffectSlot(GetOrCreate(effects, index), tier, index++);
            HideRest(effects, index);
        }

        private void SetUpEffectSlot(EffectSlot slot, HubTier tier, int index)
        {
            slot.SetUp(tier.effect);
            // Tiers above the current hubIndex are dimmed, so with hubIndex 1 tiers 0 and 1 are
            // lit and tier 2 onward is dimmed, while with -1 every tier is dimmed.
            slot.SetDimmed(hearth.state.hubIndex < index);
        }

        private void SetUpRequirments()
        {
            SetUpRequirmentsHeader();
            // At the last unlocked tier the current tier's requirements stay listed, because no
            // next tier can be reached.
            SetUpRequirmentsSlots(GetNextOrLast());
        }

        private void SetUpRequirmentsHeader()
        {
            requirmentsText.text = GetText(GetRequirmentsHeadeKey());
        }

        private string GetRequirmentsHeadeKey()
        {
            return IsLastTierReached()
                ? "GameUI_HearthPanel_Hub_Next_LastReached"
                : "GameUI_HearthPanel_Hub_Next_Header";
        }

        private float GetHeight()
        {
            return IsNextLevelLocked()
                ? lockedHeight
                : defaultHeight;
        }

        /// <summary>
        /// This is true when settings hold further tiers that meta progress has not unlocked, and
        /// it selects the taller locked layout.
        /// </summary>
        private bool IsNextLevelLocked() => IsLastTierReached() && !IsLastInMeta();

        private void SetUpRequirmentsSlots(HubTier tier)
        {
            int index = 0;

            // A requirement gets a slot only when its target is above zero, so slots are packed
            // from index 0 with no gaps, and each counter pairs the in-range count with the
            // target.
            if (tier.minPopulation > 0)
            {
                GetOrCreate(requirments, index++).SetUp(
                    Config.populationIcon,
                    defaultFrame,
                    MB.RichTextService.GetRichRangeText(CountPopulationFor(), tier.minPopulation),
                    Config.populationName.Text,
                    GetText(Config.populationDesc.key, tier.minPopulation)
                );
            }

            if (tier.minInstitutions > 0)
            {
                GetOrCreate(requirments, index++).SetUp(
                    Config.institutionsIcon,
                    defaultFrame,
                    MB.RichTextService.GetRichRangeText(CountInstitutionsFor(), tier.minInstitutions),
                    Config.institutionsName.Text,
                    GetText(Config.institutionsDesc.key, tier.minInstitutions)
                );
            }

            foreach (var requirment in tier.decorations)
            {
                if (requirment.amount > 0)
                {
                    GetOrCreate(requirments, index++).SetUp(
                        requirment.tier.Icon,
                        requirment.tier.color,
                        MB.RichTextService.GetRichRangeText(CountDecorationsFor(requirment.tier), requirment.amount),
                        GetText(Config.decorationsName.key, requirment.tier.displayName.Text),
                        GetText(Config.decorationsDesc.key, requirment.tier.displayName, requirment.amount)
                    );
                }
            }

            HideRest(requirments, index);
        }

        private void SlowUpdate()
        {
            if (hearth == null)
                return;
            SetUpTexts();
            SetUpEffectsSlots();
            SetUpRequirments();
            SetUpHeight();
        }

        private bool IsFirstTierReached()
        {
            return hearth.state.hubIndex >= 0;
        }

        private bool IsLastTierReached()
        {
            // With 3 unlocked hubs the last reachable index is 2, so hubIndex 2 counts as last
            // reached even if settings hold more tiers.
            return hearth.state.hubIndex == MB.MetaPerksService.GetUnlockedHubs() - 1;
        }

        private bool IsLastInMeta() => hearth.state.hubIndex == MB.Settings.hubsTiers.Length - 1;

        private HubTier GetCurrentTier()
        {
            return MB.Settings.hubsTiers[hearth.state.hubIndex];
        }

        private HubTier GetNextOrLast()
        {
            // Otherwise this returns the tier after the current one, which is tier 0 when hubIndex
            // is -1.
            return IsLastTierReached()
                ? GetCurrentTier()
                : MB.Settings.hubsTiers[hearth.state.hubIndex + 1];
        }

        private int CountPopulationFor()
        {
            var count = 0;
            // The population count sums the residents of in-range houses, not the number of
            // houses.
            foreach (var house in BuildingsService.Houses.Values)
                if (hearth.IsInRange(house))
                    count += house.state.residents.Count;

            return count;
        }

        private int CountInstitutionsFor()
        {
            var count = 0;
            foreach (var institution in BuildingsService.Institutions.Values)
                if (hearth.IsInRange(institution))
                    count += 1;

            return count;
        }

        private int CountDecorationsFor(DecorationTier tier)
        {
            var count = 0;
            // Only decorations whose model has a tier equal to the given one are counted, and each
            // adds its decorationScore rather than 1, so two in-range decorations scoring 3 give
            // 6.
            foreach (var decoration in BuildingsService.Decorations.Values)
                if (decoration.model.hasDecorationTier && decoration.model.tier == tier &&
                    hearth.IsInRange(decoration))
                    count += decoration.model.decorationScore;

            return count;
        }

        private void SetUpHeight()
        {
            RectTransform.SetHeight(GetHeight());
        }

        private void EditorSetUp()
        {
            EnsureComponent(currentText, out currentText, "CurrentEffects/Header");
            EnsureComponent(requirmentsText, out requirmentsText, "Requriements/Header");
            EnsureComponent(nextLockedText, out nextLockedText, "Requriements/UnlockText");
            EnsureComponent(effectsParent, out effectsParent, "CurrentEffects/Slots");
            EnsureArray(effects, out effects, "CurrentEffects");
            EnsureArray(requirments, out requirments);
        }
    }
}
