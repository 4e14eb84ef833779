/*
 * Drives a HUD button for favoring one race. Clicking starts favoring it, after stopping any race
 * already favored, or stops it if this race is the favored one. Each frame the button's
 * interactability, sepia tint and cooldown fill are refreshed from ResolveService and the
 * villager, race and effect services. SetUp must supply the race before the first frame, since
 * Update and the click handler read race.Name. Hovering shows a tooltip and applies a temporary
 * resolve preview to every revealed race, and two flags let hiding reverse exactly the preview
 * that was applied.
 */
using Rendania.Characters.UI;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.View.UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class FavoringButton : GameMB
    {
        [SerializeField] Button button;
        [SerializeField] Image cooldownBlend;
        [SerializeField] TooltipTrigger trigger;

        RaceModel race;

        /// <summary>
        /// True while preview deltas are applied; it keeps repeated pointer events, or a click
        /// during hover, from stacking the deltas or reversing them twice.
        /// </summary>
        bool isPreviewActive;
        /// <summary>
        /// Records whether the start or the cancel preview was applied, so HideResolvePreview picks
        /// the matching reversal instead of deciding again from the current favoring state.
        /// </summary>
        bool isStartPreview;

        ResolveConfig Config => Settings.resolveConfig;

        void Start()
        {
            PrepareForEvents();
            StartButton();
            StartTooltip();
        }

        void PrepareForEvents()
        {
            // Reacts only when the block switches on and this race is the favored one; a block
            // leaves favoring alone when some other race is favored.
            GameBlackboardService.OnFavoringBlocked
                .Where(blocked => blocked && IsFavored())
                .Subscribe(_ => StopFavoring())
                .AddTo(this);
        }

        void StartButton()
        {
            button.AddCallback(OnClick);
        }

        void StartTooltip()
        {
            trigger.OnPointerEnter
                .Subscribe(_ => ShowTooltip())
                .AddTo(this);
            trigger.OnPointerExit
                .Subscribe(_ => HideTooltip())
                .AddTo(this);
        }

        public void SetUp(RaceModel race)
        {
            this.race = race;
        }

        void OnClick()
        {
            Log.Info($"[DBG] Favoring button clicked for {race.Name}. Is Favored: {IsFavored()} Is On Cooldown: {IsOnCooldown()}");

            // The preview is removed before favoring changes, because the cancel-preview reversal
            // reads IsFavored and would use different amounts from those applied if favoring were
            // toggled first.
            HideResolvePreview();

            if (IsFavored())
            {
                StopFavoring();
                return;
            }

            // Clears whichever race is favored now, so at most one race is favored at a time; this
            // runs even when the cooldown check below then skips favoring this race.
            ResolveService.StopFavoringRace();

            if (!IsOnCooldown())
                ResolveService.FavorRace(race.Name);
        }

        void StopFavoring()
        {
            Log.Info("[DBG] Favoring stopped for " + race.Name);

            ResolveService.StopFavoringRace();
        }

        bool IsFavored() => ResolveService.IsFavored(race.Name);

        void Update()
        {
            UpdateButton();
            UpdateCooldown();
        }

        void UpdateButton()
        {
            button.interactable = ShouldBeInteractable();
            // Sepia marks the button whenever this race is not the favored one; the favored race
            // keeps its normal colours.
            button.image.material = ResolveService.IsFavored(race.Name) ? null : Prefabs.UISepiaMaterial;
        }

        void UpdateCooldown()
        {
            // Remaining cooldown as a fraction of the full cooldown, e.g. 30 s left of a 120 s
            // cooldown gives a fill of 0.25.
            cooldownBlend.fillAmount = ResolveService.GetFavorCooldownLeft() / Config.favoringCooldown;
        }

        bool ShouldBeInteractable()
        {
            // All four conditions must hold, but the tooltip description explains only the
            // not-enough-races and blocked cases.
            return !IsOnCooldown() && EnoughRacesToEnable() && !IsBlocked() && HasAnyMembers();
        }

        bool IsOnCooldown() => ResolveService.IsFavoringOnCooldown();

        /// <summary>
        /// True as soon as some revealed race other than this one has at least one villager; with
        /// no revealed races, or with only this race populated, the result is false.
        /// </summary>
        bool EnoughRacesToEnable()
        {
            foreach (var name in RacesService.GetRevealedRaces())
                if (name != race.Name && VillagersService.GetRaceAmount(name) > 0)
                    return true;

            return false;
        }

        bool HasAnyMembers() => VillagersService.GetRaceAmount(race.Name) > 0;

        bool IsBlocked() => EffectsService.IsFavoringBlocked();

        void ShowTooltip()
        {
            TooltipsService.Get<SimpleTooltip>()?.Show(
                RectTransform,
                GetTooltipHeader(),
                GetTooltipDesc(),
                GetComponent<TooltipSettingsOverride>()?.settings);

            ShowResolvePreview();
        }

        void HideTooltip()
        {
            TooltipsService.Get<SimpleTooltip>()?.Hide(RectTransform);

            HideResolvePreview();
        }

        string GetTooltipHeader()
        {
            return GetText("GameUI_UnfairTreatment_Header");
        }

        /// <summary>
        /// Checks run in priority order, so missing other races is reported before blocking.
        /// Otherwise the generic text is filled with the favoring bonus, the penalty and the
        /// cooldown rounded to a whole number.
        /// </summary>
        string GetTooltipDesc()
        {
            if (!EnoughRacesToEnable())
                return GetText("GameUI_UnfairTreatment_NotEnoughRaces_Description");

            if (IsBlocked())
                return GetText("GameUI_UnfairTreatment_Blocked_Description");

            return GetText(
                "GameUI_UnfairTreatment_Description",
                Config.favoringEffect.resolve,
                Config.favoringPenalty.resolve,
                Config.favoringCooldown.RoundToInt());
        }

        void ShowResolvePreview()
        {
            Log.Info("[DBG] Preview requested for " + race.Name);

            // Returning here when a preview is already applied keeps the deltas from being added
            // twice.
            if (isPreviewActive)
                return;

            // If any race is favored, this one or another, the preview shows what cancelling would
            // do; otherwise it shows what starting would do.
            if (ResolveService.IsAnyFavored())
                ShowCancelPrevew();
            else
                ShowStartPreview();

            isPreviewActive = true;
        }

        void HideResolvePreview()
        {
            Log.Info("[DBG] Preview hide requested for " + race.Name);

            if (!isPreviewActive)
                return;

            if (!isStartPreview)
                HideCancelPrevew();
            else
                HideStartPreview();

            isPreviewActive = false;
        }

        void ShowStartPreview()
        {
            Log.Info("[DBG] Show Start Preview for " + race.Name);

            isStartPreview = true;

            // Adds the favoring bonus to this race and the penalty to every other revealed race as
            // preview deltas; HideStartPreview passes the same amounts negated, so the pair
            // cancels out.
            foreach (var other in RacesService.ReaveledRaces)
                ResolveService.ChangeRaceEffectPreview(
                    other.Name,
                    other == race ? Config.favoringEffect.resolve : Config.favoringPenalty.resolve);
        }

        void ShowCancelPrevew()
        {
            Log.Info("[DBG] Show Cancel Preview for " + race.Name);

            isStartPreview = false;

            // Subtracts the current bonus from the favored race and the penalty from all others,
            // previewing resolve without any favoring.
            foreach (var other in RacesService.ReaveledRaces)
                ResolveService.ChangeRaceEffectPreview(
                    other.Name,
                    ResolveService.IsFavored(other.Name)
                        ? -Config.favoringEffect.resolve
                        : -Config.favoringPenalty.resolve);
        }

        void HideStartPreview()
        {
            Log.Info("[DBG] Hide Start Preview for " + race.Name);

            foreach (var other in RacesService.ReaveledRaces)
                ResolveService.ChangeRaceEffectPreview(
                    other.Name,
                    other == race
                    ? -Config.favoringEffect.resolve
                    : -Config.favoringPenalty.resolve);
        }

        void HideCancelPrevew()
        {
            Log.Info("[DBG] Hide Cancel Preview for " + race.Name);

            // Adds back exactly what ShowCancelPrevew subtracted, provided the favored race has
            // not changed in between.
            foreach (var other in RacesService.ReaveledRaces)
                ResolveService.ChangeRaceEffectPreview(
                    other.Name,
                    ResolveService.IsFavored(other.Name)
                        ? Config.favoringEffect.resolve
                        : Config.favoringPenalty.resolve);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(trigger, out trigger);
            this.EnsureComponent(cooldownBlend, out cooldownBlend, "Blend");
        }
    }
}
