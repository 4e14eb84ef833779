/*
 * Draws the world calendar: a progress bar for the current year of the cycle, a marker for each
 * finished or failed non-capital city at the year it ended, a separate slot for a final city in
 * the sealed biome, and a finish button with a header and a highlight. SetUp rebuilds all of these
 * once the map is ready, and again on cycle end, calendar change, forced cycle end and debug
 * refresh. The finish button opens the cycle end popup in normal play. In ironman it asks whether
 * to forfeit, or plays a failed click sound once the ironman is won.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Services;
using Rendania.View;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class WorldCalendarDisplay : WorldMB
    {
        [SerializeField] Slider bar;
        [SerializeField] RectTransform parent;
        [SerializeField] Button finishButton;

        [SerializeField] SimpleTooltipRemoteTrigger barTrigger;
        [SerializeField] SimpleTooltipRemoteTrigger finishButtonTrigger;

        [SerializeField] TMPro.TMP_Text finishHeader;
        [SerializeField] GameObject headerContainer;
        [SerializeField] ParticleSystem finishHighlight;

        [SerializeField] RectTransform finalGameMarker;
        [SerializeField] WorldCalendarCitySlot finalGameSlot;
        [SerializeField] List<WorldCalendarCitySlot> citiesSlots;

        [Header("Settings")]
        public bool showNames;

        void Start()
        {
            // Building waits until the map is ready, while buttons, tooltip triggers and event
            // subscriptions are wired at once. AddTo ties each subscription to this object's
            // lifetime.
            CallWhenMapReady(SetUp);
            StartButtons();
            StartTooltipTriggers();
            PrepareForEvents();
        }

        void StartButtons()
        {
            finishButton.OnClickAsObservable()
                .Subscribe(_ => OnButtonClicked())
                .AddTo(this);
        }

        void StartTooltipTriggers()
        {
            finishButtonTrigger.SetUp(GetFinishButtonTooltipDesc);
            barTrigger.SetUp(GetTooltipHeader, GetTooltipDesc);
        }

        void PrepareForEvents()
        {
            // Only the CycleEnded phase triggers a rebuild; other cycle end phases are ignored.
            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.CycleEnded)
                .Subscribe(_ => SetUp())
                .AddTo(this);

            // After the cycle end popup closes, only the highlight is evaluated again, not the
            // whole display.
            WorldBlackboardService.CycleEndPopupClosed
                .Subscribe(_ => SetUpHighlight())
                .AddTo(this);

            WorldBlackboardService.OnWorldCalendarChanged
                .Subscribe(_ => SetUp())
                .AddTo(this);

            WorldCalendarService.OnCycleEndForced
                .Subscribe(_ => SetUp())
                .AddTo(this);

            WorldBlackboardService.MapDebugRefreshRequested
                .Subscribe(_ => SetUp())
                .AddTo(this);
        }

        void SetUp()
        {
            SetUpProgressElements();
            SetUpCitiesSlots();
            SetUpFinalGameSlot();
            SetUpHighlight();
            SetUpHeader();
        }

        /// <summary>
        /// The highlight shows when the cycle can be finished, and never in ironman.
        /// </summary>
        void SetUpHighlight() =>
            finishHighlight.SetActive(IsCycleFinished() && !MB.IsIronman);

        void SetUpHeader()
        {
            finishHeader.text = GetFinishHeaderText();
            // The header container follows whether IsNotNone accepts the chosen header text.
            headerContainer.SetActive(finishHeader.text.IsNotNone());
        }

        string GetFinishHeaderText()
        {
            // The checks run in priority order. A lost ironman gets no header and a won ironman
            // gets its own header. Next comes the pre-seal header while the storm is about to come
            // and the final game is unplayed, then the plain cycle-over header when the cycle can
            // be finished.
            if (MB.IsIronman && MB.IronmanService.IsIronmanLost())
                return null;

            if (MB.IsIronman && MB.IronmanService.IsIronmanWon())
                return GetText("WorldUI_CycleOverHeader_Ironman");

            if (WorldCalendarService.IsStormAboutToCome()
                && !WorldCalendarService.HasPlayedFinalGame())
                return GetText(GetPreSealHeaderKey());

            if (IsCycleFinished()) return GetText("WorldUI_CycleOverHeader");

            return null;
        }

        string GetPreSealHeaderKey() => MB.Build.isDemo
            ? "WorldUI_CycleOverHeader_PreSeal_Demo"
            : "WorldUI_CycleOverHeader_PreSeal";

        void SetUpProgressElements()
        {
            bar.value = GetCurrentProgress();
        }

        void SetUpCitiesSlots()
        {
            var i = 0;
            foreach (var city in GetOrderedCities())
            {
                // The final city is skipped here because it gets its own slot, so the city slots
                // are indexed only by the cities that remain.
                if (IsFinalCity(city)) continue;

                GetOrCreate(citiesSlots, i++)
                    .SetUp(CalculateCityPos(city.finishedYear), GetCityName(city), city.wasWon);
            }

            HideRest(citiesSlots, i);
        }

        void SetUpFinalGameSlot()
        {
            // The final game slot is shown only when the city with the latest finished year lies
            // in the sealed biome; otherwise the slot is hidden.
            var finalCity = GetOrderedCities().LastOrDefault()
                            ?? MB.WorldStateService.WorldState.failedCities.LastOrDefault();
            if (finalCity == null || !IsFinalCity(finalCity))
            {
                finalGameSlot.SetActive(false);
                return;
            }

            // The final slot is placed at Vector2.zero, unlike city slots, which are positioned by
            // year.
            finalGameSlot.SetUp(Vector2.zero, GetCityName(finalCity), finalCity.wasWon);
        }

        bool IsFinalCity(WorldCityState city) =>
            WorldMapService.GetField(city.field).Biome == MB.Settings.worldConfig.sealedBiome;

        /// <summary>
        /// Joins non-capital cities with failed cities and orders them by finished year. OrderBy is
        /// stable, so cities from the same year keep their enumeration order, with the dictionary's
        /// cities before the failed ones.
        /// </summary>
        IEnumerable<WorldCityState> GetOrderedCities() =>
            MB.WorldStateService.WorldState.cities.Values
                .Where(c => !WorldMapService.IsCapital(c.field))
                .Concat(MB.WorldStateService.WorldState.failedCities)
                .OrderBy(c => c.finishedYear);

        /// <summary>
        /// Cities with a static name store a text key that is looked up; the others store the name
        /// itself.
        /// </summary>
        string GetCityName(WorldCityState state) => !state.hasStaticName
            ? state.name
            : GetText(state.name);

        /// <summary>
        /// Maps year 0 to the left edge and the cycle's last year (YearsInCycle - 1) to the right
        /// edge of the parent. For example, with 10 years per cycle, year 3 sits at 3/9 of the
        /// width. Mathf.Lerp clamps its factor, so later years stay at the right edge.
        /// </summary>
        Vector2 CalculateCityPos(int year)
        {
            return new Vector2(
                Mathf.Lerp(0f, parent.rect.width,
                    year / (WorldCalendarService.YearsInCycle - 1f)),
                0f);
        }

        /// <summary>
        /// Uses the same 0 to YearsInCycle - 1 scale as the city markers, so a full bar lines up
        /// with the last year's position.
        /// </summary>
        float GetCurrentProgress()
        {
            return WorldCalendarService.Year / (WorldCalendarService.YearsInCycle - 1f);
        }

        void OnButtonClicked()
        {
            // A won ironman can be neither forfeited nor finished here, so the click only plays
            // the failed sound.
            if (MB.IsIronman && MB.IronmanService.IsIronmanWon())
            {
                PlayFailedClickSound();
                return;
            }

            if (MB.IsIronman)
            {
                ForfeitIronman().Forget();
                return;
            }

            FinishCycle();
        }

        void FinishCycle()
        {
            WorldBlackboardService.CycleEndPopupRequested.OnNext();
            // Hides the highlight at once; when the popup closes, SetUpHighlight turns it back on
            // if the cycle can still be finished.
            finishHighlight.SetActive(false);
        }

        bool IsCycleFinished() => WorldCalendarService.CanCycleBeFinished();

        string GetFinishButtonTooltipDesc() => MB.IsIronman
            ? GetText("WorldUI_MetaCalendar_EndCycleTooltip_Ironman")
            : GetText("WorldUI_MetaCalendar_EndCycleTooltip", MB.InputService.GetLMBText());

        string GetTooltipHeader() =>
            GetText("WorldUI_MetaCalendar_MainTooltip_Header");

        /// <summary>
        /// Years left are YearsInCycle minus the current year, clamped at zero. For example, 10
        /// years per cycle at year 7 shows 3.
        /// </summary>
        string GetTooltipDesc() =>
            GetText("WorldUI_MetaCalendar_MainTooltip_Desc",
                Mathf.Max(0, WorldCalendarService.YearsInCycle - WorldCalendarService.Year));

        async UniTaskVoid ForfeitIronman()
        {
            // The forfeit request is sent only when the player confirms the decision popup;
            // declining does nothing.
            var confirmed = await GetDecisionPopup().Show(
                GetText("GameUI_GameMenu_AbandonIronman_PopupHeader"),
                GetText("WorldUI_MetaCalendar_IronmanForfeitTooltip_Desc"));
            if (confirmed) WorldBlackboardService.OnIronmanForfeitRequested.OnNext();
        }

        void Refresh()
        {
            SetUp();
        }

        void EditorSetUp()
        {
            EnsureComponent(barTrigger, out barTrigger);
            EnsureComponent(parent, out parent, "BG");
            EnsureComponent(bar, out bar, "BG/Mask/Fill");
            EnsureComponent(finishButton, out finishButton, "FinishButton");
            EnsureComponent(finishButtonTrigger, out finishButtonTrigger, "FinishButton");
            EnsureComponent(finishHighlight, out finishHighlight, "FinishButton/Highlight");
            EnsureComponent(finishHeader, out finishHeader, "FinishButton/FinishHeader");
            EnsureComponent(finalGameMarker, out finalGameMarker, "Bar/Content/Final/Marker");
            EnsureComponent(finalGameSlot, out finalGameSlot, "Bar/Content/Final/Slot");
            EnsureArray(citiesSlots, out citiesSlots, "Bar/Content/CitiesSlots");
        }
    }
}
