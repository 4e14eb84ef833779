/*
 * Builds the HUD strip of seasonal effects in two rows. Effects whose minimum hostility the
 * current hostility level has reached go into the present layout, and the rest go into the future
 * layout. Both rows are rebuilt from HostilityService's simple and conditional effects whenever
 * the season, the hostility level or the seasonal minimum hostility changes. Each effect is
 * wrapped in a SeasonEffectData and placed in the next pooled slot of its kind, positioned by a
 * running width, and leftover slots are handed to HideRest. The future container is positioned
 * where the present row ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using UniRx;
using UnityEngine;

namespace Rendania.View.HUD.SeasonConditions
{
    public class SeasonEffectsHUD : GameMB
    {
        [SerializeField] SeasonSimpleEffectTooltip simpleTooltip;
        [SerializeField] SeasonConditionalEffectTooltip conditionalTooltip;
        [SerializeField] List<SeasonSimpleEffectSlot> simpleFutureSlots;
        [SerializeField] List<SeasonSimpleEffectSlot> simpleSlots;
        [SerializeField] List<SeasonConditionalEffectSlot> conditionalFutureSlots;
        [SerializeField] List<SeasonConditionalEffectSlot> conditionalSlots;
        [SerializeField] SimpleLayoutsElement futureContainer;
        [SerializeField] HorizontalLayout presentLayout;
        [SerializeField] HorizontalLayout futureLayout;

        void Start()
        {
            CallWhenGameReady(SetUp);
        }

        void SetUp()
        {
            // Any of the three triggers rebuilds both rows, and AddTo ties each subscription to
            // this component's lifetime.
            CalendarService.OnSeasonChanged.Subscribe(_ => SetUpSlots()).AddTo(this);
            HostilityService.Level.Subscribe(_ => SetUpSlots()).AddTo(this);
            EffectsService.OnSeasonalEffectsMinHostilityChanged.Subscribe(_ => SetUpSlots()).AddTo(this);
        }

        /// <summary>
        /// The order matters: the present row positions futureContainer at its final width, the
        /// future row then fills futureLayout inside it, and SortChildren moves the future slots'
        /// parent to the end.
        /// </summary>
        void SetUpSlots()
        {
            SetUpApproachingEfects();
            SetUpFutureEffects();
            SortChildren();
        }

        void SetUpApproachingEfects()
        {
            // Simple and conditional slots come from separate pools, so each kind keeps its own
            // index; width is the running extent returned by SetElementPosition.
            var simpleSlotsIndex = 0;
            var conditionalSlotsIndex = 0;
            var width = 0f;

            // GetCurrentEffects sorts by season and then by minimum hostility, so present slots
            // are grouped by season.
            foreach (var effect in GetCurrentEffects())
            {
                if (IsReached(effect))
                {
                    if (effect.isSimple)
                    {
                        // The index is post-incremented, so reached effects simple, conditional,
                        // simple use simple slots 0 and 1 and conditional slot 0; HideRest then
                        // gets simple from 2 and conditional from 1.
                        width = SetUpSimpleSlot(presentLayout, width, effect, this.GetOrCreate(simpleSlots, simpleSlotsIndex++));
                    }
                    else
                    {
                        width = SetUpConditionalSlot(presentLayout, width, effect, this.GetOrCreate(conditionalSlots, conditionalSlotsIndex++));
                    }
                }
            }

            // The future container starts where the last reached slot ends; with no reached
            // effects it sits at width 0.
            presentLayout.SetElementPosition(futureContainer, width);

            // Slots at and beyond each used count were filled by an earlier rebuild and are passed
            // to HideRest.
            this.HideRest(conditionalSlots, conditionalSlotsIndex);
            this.HideRest(simpleSlots, simpleSlotsIndex);
        }

        void SetUpFutureEffects()
        {
            var simpleSlotsIndex = 0;
            var conditionalSlotsIndex = 0;
            var width = 0f;

            // The future row sorts by minimum hostility first, so upcoming effects are listed in
            // increasing hostility.
            foreach (var effect in GetFutureEffects())
            {
                // This is the exact complement of the present row's test, so every effect lands in
                // exactly one row.
                if (!IsReached(effect))
                {
                    if (effect.isSimple)
                    {
                        width = SetUpSimpleSlot(futureLayout, width, effect, this.GetOrCreate(simpleFutureSlots, simpleSlotsIndex++));
                    }
                    else
                    {
                        width = SetUpConditionalSlot(futureLayout, width, effect, this.GetOrCreate(conditionalFutureSlots, conditionalSlotsIndex++));
                    }
                }
            }

            this.HideRest(conditionalFutureSlots, conditionalSlotsIndex);
            this.HideRest(simpleFutureSlots, simpleSlotsIndex);
        }

        /// <summary>
        /// Looks the conditional model up in settings by name, attaches the shared conditional
        /// tooltip, places the slot at layoutWidth and returns the layout's new total width for the
        /// next slot.
        /// </summary>
        float SetUpConditionalSlot(HorizontalLayout layout, float layoutWidth, SeasonEffectData effect, SeasonConditionalEffectSlot slot)
        {
            slot.SetUp(MB.Settings.GetConditionalSeasonalEffect(effect.name), conditionalTooltip);
            var newTotalWidth = layout.SetElementPosition(slot, layoutWidth);
            return newTotalWidth;
        }

        /// <summary>
        /// Same as the conditional case, but for the simple model and the simple tooltip.
        /// </summary>
        float SetUpSimpleSlot(HorizontalLayout layout, float layoutWidth, SeasonEffectData effect, SeasonSimpleEffectSlot slot)
        {
            slot.SetUp(MB.Settings.GetSimpleSeasonalEffect(effect.name), simpleTooltip);
            var newTotalWidth = layout.SetElementPosition(slot, layoutWidth);
            return newTotalWidth;
        }

        /// <summary>
        /// hostilityLevel here is SeasonEffectsService's minimum for each model, which is also what
        /// IsReached compares against.
        /// </summary>
        IEnumerable<SeasonEffectData> GetCurrentEffects()
        {
            return HostilityService.AllSimpleEffects.Select(ToSharedData)
                                   .Concat(HostilityService.AllConditionalEffects.Select(ToSharedData))
                                   .OrderBy(s => s.season)
                                   .ThenBy(s => s.hostilityLevel);
        }

        IEnumerable<SeasonEffectData> GetFutureEffects()
        {
            return HostilityService.AllSimpleEffects.Select(ToSharedData)
                                   .Concat(HostilityService.AllConditionalEffects.Select(ToSharedData))
                                   .OrderBy(s => s.hostilityLevel)
                                   .ThenBy(s => s.season);
        }

        void SortChildren()
        {
            // Requires conditionalFutureSlots to be non-empty, since First throws on an empty
            // list.
            conditionalFutureSlots.First().transform.parent.SetAsLastSibling();
        }

        bool IsReached(SeasonEffectData effect)
        {
            // The comparison is inclusive: level 3 reaches an effect whose minimum is 3.
            return HostilityService.Level.Value >= effect.hostilityLevel;
        }

        /// <summary>
        /// Simple and conditional models are flattened into one shape with an isSimple flag so they
        /// can be sorted together; name is later used to look the model up again in settings.
        /// </summary>
        SeasonEffectData ToSharedData(SimpleSeasonalEffectModel effect)
        {
            return new SeasonEffectData
            {
                name = effect.Name,
                hostilityLevel = SeasonEffectsService.GetMinHostility(effect),
                season = effect.season,
                isSimple = true
            };
        }

        SeasonEffectData ToSharedData(ConditionalSeasonalEffectModel effect)
        {
            return new SeasonEffectData
            {
                name = effect.Name,
                hostilityLevel = SeasonEffectsService.GetMinHostility(effect),
                season = effect.season,
                isSimple = false
            };
        }

        /// <summary>
        /// Editor wiring of serialized references by child path: presentLayout comes from Slots,
        /// and futureContainer and futureLayout both come from Slots/Future.
        /// </summary>
        void EditorSetUp()
        {
            this.EnsureComponent(simpleTooltip, out simpleTooltip, "SimpleTooltip");
            this.EnsureComponent(conditionalTooltip, out conditionalTooltip, "ConditionalTooltip");
            this.EnsureComponent(presentLayout, out presentLayout, "Slots");
            this.EnsureComponent(futureContainer, out futureContainer, "Slots/Future");
            this.EnsureComponent(futureLayout, out futureLayout, "Slots/Future");
            this.EnsureArray(conditionalFutureSlots, out conditionalFutureSlots, "Slots/Future");
            this.EnsureArray(conditionalSlots, out conditionalSlots, conditionalFutureSlots, null);
            this.EnsureArray(simpleFutureSlots, out simpleFutureSlots, "Slots/Future");
            this.EnsureArray(simpleSlots, out simpleSlots, simpleFutureSlots, null);
        }
    }
}
