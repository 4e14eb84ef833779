/*
 * Popup for choosing an altar effect, reachable through the static Instance set in Start. Show
 * displays a bare inactive view unless it is the storm season and a pick is active. Otherwise it
 * fills race, currency and effect slots from the races service, settings and the current pick
 * state, then animates in. Picking or skipping reports to AltarService.Pick and closes the panel.
 * A season change closes it while it is shown, and the totals and villagers checkbox refresh on
 * AltarService events.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.View;
using Rendania.View.Popups;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Altars
{
    public class AltarPanel : Popup
    {
        /// <summary>
        /// Null until Start has run on the panel.
        /// </summary>
        public static AltarPanel Instance { get; private set; }

        [SerializeField] Button hideButton;
        [SerializeField] Button skipButton;
        [SerializeField] TMP_Text currencyText;
        [SerializeField] TMP_Text villagersText;
        [SerializeField] GameObject activeContent;
        [SerializeField] GameObject inactiveContent;
        [SerializeField] GameObject villagersBlend;
        [SerializeField] ToggleButton villagersToggle;
        [SerializeField] List<AltarRaceSlot> raceSlots;
        [SerializeField] List<AltarMetaCurrencySlot> currencySlots;
        [SerializeField] List<AltarEffectSlot> effectsSlots;

        /// <summary>
        /// The altar pick state; SetUpEffects reads currentPick from it.
        /// </summary>
        AltarChargesState State => StateService.Altar;

        protected override void Start()
        {
            base.Start();

            Instance = this;
            StartButtons();
            PrepareForEvents();
        }

        void PrepareForEvents()
        {
            // A season change closes the panel only while it is shown.
            CalendarService.OnSeasonChanged
                .Where(IsShown)
                .Subscribe(_ => Hide())
                .AddTo(this);

            AltarService.OnAllowedResourcesChanged
                .Subscribe(_ => SetUpTexts())
                .AddTo(this);
            AltarService.OnVillagersAllowedChanged
                .Subscribe(_ => SetUpVillagersCheckbox())
                .AddTo(this);
        }

        void StartButtons()
        {
            hideButton.AddCallback(Hide);
            skipButton.AddCallback(Skip);
        }

        public void Show(Altar altar)
        {
            // In the inactive case no slots or texts are rebuilt; only the inactive content is
            // switched on and the popup animates in.
            if (CanBeActive() == false)
            {
                SwitchContent(false);
                
                AnimateShow();
                
                return;
            }
            
            SetUpTexts();
            SetUpRaces();
            SetUpCurrencies();
            SetUpEffects();
            SetUpVillagersCheckbox();

            SwitchContent(true);
            PlayBackgroundSound(altar);
            
            AnimateShow();
        }

        void SetUpTexts()
        {
            currencyText.SetText($"{AltarService.SumAllowedMetaValue()}<sprite name={Settings.altarConfig.metaValueTextTag}>");
            villagersText.SetText($"{AltarService.SumAllowedRaces()}<sprite name={Settings.altarConfig.villagersTextTag}>");
        }

        void SetUpRaces()
        {
            // Slots are filled in list order; HideRest receives the number filled, so slots beyond
            // that count are dealt with there.
            var index = 0;
            foreach (var race in RacesService.Races)
            {
                GetOrCreate(raceSlots, index++).SetUp(race);
            }

            HideRest(raceSlots, index);
        }

        void SetUpCurrencies()
        {
            var index = 0;
            foreach (var currency in Settings.metaCurrencies)
            {
                GetOrCreate(currencySlots, index++).SetUp(currency);
            }

            HideRest(currencySlots, index);
        }

        void SetUpEffects()
        {
            var index = 0;
            foreach (var pick in State.currentPick)
            {
                // GetOrCreate and SetUp receive the same index and the increment happens
                // afterwards, so the first effect gets index 0 and no extra stagger, the second
                // index 1, and so on.
                GetOrCreate(effectsSlots, index).SetUp(Settings.GetAltarEffect(pick), index++, Pick);
            }

            HideRest(effectsSlots, index);
        }

        void SetUpVillagersCheckbox()
        {
            // The toggle shows the current allowance; the blend overlay covers the villagers
            // section whenever villagers are not allowed.
            villagersToggle.SetUp(AltarService.AreVillagersAllowed(), VillagersToggleClicked);
            villagersBlend.SetActive(!AltarService.AreVillagersAllowed());
        }

        /// <summary>
        /// The isOn value is ignored: the service state is flipped, and the checkbox is redrawn
        /// through the OnVillagersAllowedChanged subscription.
        /// </summary>
        void VillagersToggleClicked(bool isOn)
        {
            AltarService.SwitchVillagersAllowed();
        }

        protected override GameObject GetMainParent() => content.gameObject;

        void Skip()
        {
            // A null pick is how a skip is reported to the service.
            AltarService.Pick(null);
            Hide();
        }

        void Pick(AltarEffectModel effect)
        {
            AltarService.Pick(effect);
            Hide();
        }

        /// <summary>
        /// Unlike the indicator's check, this does not require an altar to exist in
        /// BuildingsService.
        /// </summary>
        bool CanBeActive() => CalendarService.Season == Season.Storm && AltarService.HasActivePick();

        void SwitchContent(bool isActive)
        {
            activeContent.SetActive(isActive);
            inactiveContent.SetActive(!isActive);
        }

        void PlayBackgroundSound(Altar altar)
        {
            SoundsManager.PlaySoundEffect(altar.view.PanelBackgroundSound);
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            EnsureComponent(activeContent, out activeContent, "Content/ActiveContent");
            EnsureComponent(inactiveContent, out inactiveContent, "Content/InactiveContent");
            this.EnsureComponent(villagersToggle, out villagersToggle, "Content/ActiveContent/VillagersCheckbox");
            EnsureComponent(villagersBlend, out villagersBlend, "Content/ActiveContent/Villagers/Blend");
            this.EnsureArray(raceSlots, out raceSlots);
            this.EnsureArray(currencySlots, out currencySlots);
            this.EnsureArray(effectsSlots, out effectsSlots);
        }

        void EditorShowActive()
        {
            SwitchContent(true);
        }

        void EditorShowInactive()
        {
            SwitchContent(false);
        }
    }
}
