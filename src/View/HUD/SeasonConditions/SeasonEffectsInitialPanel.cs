/*
 * Shows a one-time start panel listing the biome's seasonal effects, its biome conditions and one
 * duration bar per season that has effects. The panel appears only in a new game that is not in a
 * tutorial; otherwise its content stays inactive. Once filled, it waits for the game to be paused
 * and then unpaused, after which it fades out and deactivates. Either button hides it sooner
 * through Hide, which uses isHiding so a second click does not start a second fade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.SeasonConditions
{
    public class SeasonEffectsInitialPanel : GameMB
    {
        [SerializeField] GameObject content;
        [SerializeField] CanvasGroup canvasGroup;
        [SerializeField] Button hideButton;
        [SerializeField] Button blendButton;
        [SerializeField] SeasonSimpleEffectTooltip simpleTooltip;
        [SerializeField] SeasonConditionalEffectTooltip conditionalTooltip;
        [SerializeField] List<SeasonSimpleEffectSlot> simpleSlots;
        [SerializeField] List<SeasonConditionalEffectSlot> conditionalSlots;
        [SerializeField] List<DurationBar> bars;
        [SerializeField] List<InitialBiomeEffectSlot> effectsSlots;
        [Header("Bar Settings")]
        [SerializeField] DurationBarSettings barSettings;
        [Header("Animation")]
        [SerializeField] float duration = 1;
        [SerializeField] Ease ease = Ease.InSine;

        /// <summary>
        /// This flag is set only by Hide, so repeated button clicks start at most one fade.
        /// </summary>
        bool isHiding;

        void Start()
        {
            StartButtons();
            CallWhenGameReady(SetUp);
        }

        void StartButtons()
        {
            // Both buttons go to the same Hide.
            hideButton.AddCallback(Hide);
            blendButton.AddCallback(Hide);
        }

        void SetUp()
        {
            // Loaded saves and tutorial biomes skip the panel entirely.
            if (GameController.WasLoaded || MB.TutorialService.IsAnyTutorial(GameMB.Biome))
            {
                content.SetActive(false);
            }
            else
            {
                content.SetActive(true);
                SetUpAsync().Forget();
            }
        }

        async UniTaskVoid SetUpAsync()
        {
            SetUpSlots();
            SetUpBiomeEffects();
            SetUpBars();
            // Waits first for a pause and then for the following unpause, so the panel stays up
            // through the first pause. Both waits use the destroy token.
            await Tasks.WaitUntil(IsPaused, GetDestroyToken());
            await Tasks.WaitUntil(IsUnpaused, GetDestroyToken());
            HideAsync().Forget();
        }

        void SetUpBiomeEffects()
        {
            var index = 0;

            // One slot per condition from EffectsService, in its order, with IsPositive passed
            // alongside.
            foreach (var effect in GameMB.EffectsService.GetAllConditions())
            {
                this.GetOrCreate(effectsSlots, index++).SetUp(effect, effect.IsPositive);
            }

            this.HideRest(effectsSlots, index);
            // The parent of the condition slots is shown only when at least one condition exists.
            // First requires effectsSlots to be non-empty.
            effectsSlots.First().SetParentActive(index > 0);
        }

        void Hide()
        {
            if (isHiding) return;
            isHiding = true;
            HideAsync().Forget();
        }

        async UniTaskVoid HideAsync()
        {
            // Tooltips are closed before the fade begins.
            HideTooltips();
            await AnimateHide();
            // The panel is deactivated only after the fade has completed.
            SetActive(false);
        }

        void SetUpSlots()
        {
            var simpleSlotsIndex = 0;
            var conditionalSlotsIndex = 0;

            // Unlike the HUD, there is no hostility filter here: every effect gets a slot, ordered
            // by season and then by minimum hostility.
            foreach (var effect in GetCurrentEffects())
            {
                if (effect.isSimple)
                {
                    this.GetOrCreate(simpleSlots, simpleSlotsIndex++).SetUp(MB.Settings.GetSimpleSeasonalEffect(effect.name), simpleTooltip);
                }
                else
                {
                    this.GetOrCreate(conditionalSlots, conditionalSlotsIndex++).SetUp(MB.Settings.GetConditionalSeasonalEffect(effect.name), conditionalTooltip);
                }
            }

            this.HideRest(conditionalSlots, conditionalSlotsIndex);
            this.HideRest(simpleSlots, simpleSlotsIndex);
        }

        /// <summary>
        /// Adds one bar for each of Drizzle, Clearance and Storm that has at least one effect,
        /// packed into consecutive bar slots. For example, if Storm has no effects, Drizzle and
        /// Clearance take bars 0 and 1, and HideRest gets index 2.
        /// </summary>
        void SetUpBars()
        {
            var index = 0;
            // effects is a deferred LINQ query, so each Count call enumerates it again from the
            // service lists.
            var effects = GetCurrentEffects();

            // Counts straight from the service lists, giving the same total as filtering effects
            // by season.
            if (CountEffectsFor(Season.Drizzle) > 0)
            {
                this.GetOrCreate(bars, index++).SetUp(Season.Drizzle,
                                               CountPreviousEffectsFor(effects, Season.Drizzle),
                                               CountNextEffectsFor(effects, Season.Drizzle),
                                               barSettings);
            }

            if (CountEffectsFor(Season.Clearance) > 0)
            {
                this.GetOrCreate(bars, index++).SetUp(Season.Clearance,
                                               CountPreviousEffectsFor(effects, Season.Clearance),
                                               CountNextEffectsFor(effects, Season.Clearance),
                                               barSettings);
            }

            if (CountEffectsFor(Season.Storm) > 0)
            {
                this.GetOrCreate(bars, index++).SetUp(Season.Storm,
                                               CountPreviousEffectsFor(effects, Season.Storm),
                                               CountNextEffectsFor(effects, Season.Storm),
                                               barSettings);
            }

            this.HideRest(bars, index);
        }

        int CountNextEffectsFor(IEnumerable<SeasonEffectData> effects, Season season)
        {
            // The comparison is strict, so a season's own effects count as neither next nor
            // previous, and seasons compare by their enum values. With one effect in a
            // lower-valued season and two in a higher one, the bar gets 1 previous and 2 next.
            return effects.Count(e => e.season > season);
        }

        int CountPreviousEffectsFor(IEnumerable<SeasonEffectData> effects, Season season)
        {
            return effects.Count(e => e.season < season);
        }

        int CountEffectsFor(Season season)
        {
            return HostilityService.AllSimpleEffects.Count(c => c.season == season)
                + HostilityService.AllConditionalEffects.Count(c => c.season == season);
        }

        IEnumerable<SeasonEffectData> GetCurrentEffects()
        {
            return HostilityService.AllSimpleEffects.Select(ToSharedData)
                                   .Concat(HostilityService.AllConditionalEffects.Select(ToSharedData))
                                   .OrderBy(s => s.season)
                                   .ThenBy(s => s.hostilityLevel);
        }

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
        /// Pause state is read from TimeScaleService; IsUnpaused is its negation, used for the
        /// second wait.
        /// </summary>
        bool IsPaused()
        {
            return GameMB.TimeScaleService.IsPaused();
        }

        bool IsUnpaused()
        {
            return !GameMB.TimeScaleService.IsPaused();
        }

        void HideTooltips()
        {
            simpleTooltip.ForceHide();
            conditionalTooltip.ForceHide();
        }

        /// <summary>
        /// Interaction is turned off first so the buttons stop responding during the fade, then the
        /// DOTween alpha fade to 0 is awaited over duration with ease.
        /// </summary>
        async UniTask AnimateHide()
        {
            canvasGroup.interactable = false;
            await canvasGroup.DOFade(0, duration).SetEase(ease).AsyncWaitForCompletion().AsUniTask();
        }

        void Show()
        {
            content.SetActive(true);
        }

        /// <summary>
        /// Editor wiring: both buttons are taken from the Blend child, and content is left inactive
        /// by default.
        /// </summary>
        void EditorSetUp()
        {
            EnsureComponent(content, out content, "Content");
            this.EnsureComponent(canvasGroup, out canvasGroup);
            this.EnsureComponent(simpleTooltip, out simpleTooltip, "SimpleTooltip");
            this.EnsureComponent(conditionalTooltip, out conditionalTooltip, "ConditionalTooltip");
            this.EnsureComponent(hideButton, out hideButton, "Blend");
            this.EnsureComponent(blendButton, out blendButton, "Blend");
            this.EnsureArray(conditionalSlots, out conditionalSlots);
            this.EnsureArray(simpleSlots, out simpleSlots);
            this.EnsureArray(effectsSlots, out effectsSlots);
            this.EnsureArray(bars, out bars);
            content.SetActive(false);
        }
    }
}
