/*
 * Drives the HUD calendar: once the game is ready it subscribes to season changes and starts a
 * per-frame update. That update fills the progress bar from the current season's progress, moves
 * to the next season once progress passes 1 unless a lock holds it, and keeps the stored quarter
 * in step. Season changes from any source return through OnSeasonChanged, which refreshes the icon
 * and year text, plays a season sound and re-arms the one-shot storm warning. Hovering shows a
 * tooltip with the current and next season and the time of the next change.
 */
using Rendania.Model;
using Rendania.Sounds;
using Rendania.Tools;
using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD {

    public class CalendarDisplay : GameMB, IPointerEnterHandler, IPointerExitHandler {

        [SerializeField] Image icon;
        [SerializeField] Image progressBar;
        [SerializeField] TMP_Text yearCounter;
        [SerializeField] TimeTooltip tooltip;

        /// <summary>
        /// Set once the storm warning has played in the current season and cleared in
        /// OnSeasonChanged, so the warning sounds at most once per season.
        /// </summary>
        bool stormSoundPlayed;


        void Start() {
            CallWhenGameReady(SetUp);
            CallWhenFirstSessionStarts(SetInitialSeasson);
        }

        void SetUp() {
            PrepareForSeassonChange();
            SetUpUpdate(SelfUpdate);
            SetUpIcon();
            SetUpYearText();
        }

        void PrepareForSeassonChange() {
            CalendarService.OnSeasonChanged
                .Subscribe(OnSeasonChanged)
                .AddTo(this);
        }

        void ChangeSeason() {
            CalendarService.SetNewSeason(GetNext());
        }

        void SetInitialSeasson() {
            // Waits one frame after the first session starts before assigning the opening season.
            RXService.TimerFrame(1).Subscribe(_ => {
                CalendarService.SetNewSeason(Season.Drizzle);
            });
        }

        Season GetNext() {
            return CalendarService.Season.GetNext();
        }

        void SelfUpdate() {
            if (IsDebugMode) {
                if (InputService.WasTriggered(InputConfig.DevNextSeason, true)) {
                    ChangeSeason();
                }
            }

            UpdateCalendar(CalendarService.GetCurrentSeasonProgress());
            CheckForStormSound();
        }

        void UpdateCalendar(float progress) {
            UpdateSeasson(progress);
            UpdateQuarter(progress);
        }

        void UpdateQuarter(float progress) {
            // Progress is clamped to 0..1 and split into four parts. For example, 0.6 gives
            // floor(2.4) = 2, and exactly 1 gives 4, which the modulo folds back to quarter 0.
            var quarter = (SeasonQuarter)(Mathf.FloorToInt(Mathf.Clamp01(progress) * 4f) % 4);
            // Only a change of quarter is sent to the calendar service, so SetNewQuarter is not
            // called every frame.
            if (quarter != StateService.Gameplay.quarter) {
                CalendarService.SetNewQuarter(quarter);
            }
        }

        void UpdateSeasson(float progress) {
            progressBar.fillAmount = progress;
            // Progress is read again from the service instead of using the argument. While a
            // change is locked, the season stays past its end until the lock lifts.
            if (GetProgress() > 1f && !IsSeasonChangeLocked()) {
                ChangeSeason();
            }
        }

        bool IsSeasonChangeLocked() {
            if (IsDebugMode && DebugModes.Seasons) {
                return true;
            }
            return EffectsService.IsSeasonChangeBlocked();
        }

        public void OnSeasonChanged(Season season) {
            SetUpIcon();
            SetUpYearText();
            PlayChangeSound();
            stormSoundPlayed = false;
        }

        void SetUpIcon() {
            icon.sprite = Prefabs.GetIconFor(CalendarService.Season);
        }

        public void OnPointerEnter(PointerEventData eventData) {
            tooltip.Show(
                RectTransform,
                GetTooltipText(),
                CalendarService.GetNextSeasonChangeTime()
            );
        }

        string GetTooltipText() =>
            GetText("GameUI_Calendar_TooltipDescription",
                CalendarService.Season.Localize(),
                CalendarService.Year.ToRoman(TextsService.ShouldUseRoman()),
                GetNext().Localize()
            );

        float GetProgress() => CalendarService.GetCurrentSeasonProgress();

        public void OnPointerExit(PointerEventData eventData) {
            tooltip.Hide();
        }

        void SetUpYearText() => yearCounter.text = CalendarService.Year.ToRoman(TextsService.ShouldUseRoman());

        void PlayChangeSound() {
            // No sound plays when the season's underlying value is 0 and the year is 1 or less.
            if (CalendarService.Season != 0 || CalendarService.Year > 1) {
                SoundsManager.PlaySoundEffect(Sounds.GetSoundForSeasonStart(CalendarService.Season));
            }
        }

        void CheckForStormSound() {
            if (ShouldPlayStormSound()) {
                PlayStormSound();
            }
        }

        bool ShouldPlayStormSound() =>
            !stormSoundPlayed
            && CalendarService.Season == Season.Clearance
            && CalendarService.GetTimeTillNextSeasonChange() <= Sounds.secondsLeftToPlayStormSound;

        void PlayStormSound() {
            stormSoundPlayed = true;
            SoundsManager.PlaySoundEffect(Sounds.UpcomingStorm);
        }

        void EditorSetUp() {
            this.EnsureComponent(tooltip, out tooltip, "Tooltip");
            this.EnsureComponent(yearCounter, out yearCounter, "YearCounter/Text");
        }
    }
}
