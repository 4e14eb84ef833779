/*
 * Lets the player get seasonal effects either at random, with a chosen positive and negative
 * split, or by picking them in a popup. A random toggle switches between two content groups. In
 * random mode only the positive slider is listened to, and the negative count is derived as
 * maxSeasonalEffects minus the positive count. In manual mode the picked list is shown as slots,
 * and clicking one reopens the popup. The getters return either the random amounts with a null
 * list or the picked list with zero amounts, so the request and saved layouts carry exactly one
 * form. SetLayout works out the mode from whether the saved list is null.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Configs.CustomGame;
using Rendania.Model.State.CustomGames;
using Rendania.Services;
using Rendania.View;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Rendania.WorldMap.UI.CustomGames {

    public class CustomGameSeasonalEffectsPanel : MB {

        [SerializeField] ToggleButton randomButton;
        [SerializeField] Button pickButton;
        [SerializeField] Slider positiveSlider;
        [SerializeField] Slider negativeSlider;
        [SerializeField] TMP_Text lowerText;
        [SerializeField] GameObject randomContent;
        [SerializeField] GameObject manualContent;
        [SerializeField] List<CustomGameSeasonalEffectsSlot> slots;

        /// <summary>
        /// SetUp does not clear this list, so manual picks outlive a new Show until the popup or a
        /// layout replaces them.
        /// </summary>
        List<SeasonalEffect> picked = new List<SeasonalEffect>();

        SeasonalEffectsPickPopup pickPopup;
        /// <summary>
        /// Only the positive count is stored. The negative count is always computed from it.
        /// </summary>
        int positiveAmount;

        CustomGameConfig Config => MB.Settings.customGameConfig;

        void Start() {
            StartButtons();
            StartSliders();
        }

        void StartButtons() {
            pickButton.AddCallback(PickClicked);
        }

        void StartSliders() {
            // Only the positive slider is subscribed. The negative slider's value is only ever set
            // from code.
            positiveSlider
                .OnValueChangedAsObservable()
                .Subscribe(OnPositiveValueChanged)
                .AddTo(this);
        }

        public void SetUp(SeasonalEffectsPickPopup pickPopup) {
            this.pickPopup = pickPopup;
            // Each show resets the positive count to the config's initial amount and turns random
            // mode on.
            positiveAmount = Config.initialPositiveEffectsAmount;
            SetUpSlots();
            SetUpRandomToggle(true);
            SwitchContent(isRandom: true);
            SetUpSliders();
            RefreshSlidersValues();
            RefreshLowerText();
        }

        void SetUpSliders() {
            positiveSlider.maxValue = Config.maxSeasonalEffects;
            negativeSlider.maxValue = Config.maxSeasonalEffects;
        }

        void RefreshSlidersValues() {
            positiveSlider.value = positiveAmount;
            // With maxSeasonalEffects 6 and positiveAmount 4, the negative slider is set to 2.
            negativeSlider.value = GetNegativeAmount();
        }

        void SetUpRandomToggle(bool isOn) {
            randomButton.SetUp(isOn, OnRandomClicked);
        }

        /// <summary>
        /// The picked list is kept when switching modes, so going back to manual shows the earlier
        /// picks again.
        /// </summary>
        void OnRandomClicked(bool isOn) {
            RefreshLowerText();
            SetUpSlots();
            SwitchContent(isOn);
        }

        void SwitchContent(bool isRandom) {
            randomContent.SetActive(isRandom);
            manualContent.SetActive(!isRandom);
        }

        void PickClicked() {
            PickEffects().Forget();
        }

        async UniTask PickEffects() {
            // The popup receives the current picks and the cap. A null result means it was
            // dismissed, and the old picks stay.
            var result = await pickPopup.Show(picked, Config.maxSeasonalEffects);
            if (result == null) {
                return;
            }

            picked = result;
            SetUpSlots();
        }

        void SetUpSlots() {
            var index = 0;
            foreach (var item in picked) {
                // Each slot's click reopens the pick popup. HideRest hides the pooled slots beyond
                // the picked count.
                GetOrCreate(slots, index++)
                    .SetUp(item, PickClicked);
            }
            HideRest(slots, index);
        }

        /// <summary>
        /// The slider value is rounded first. The equality check stops the loop when
        /// RefreshSlidersValues writes the rounded value back into positiveSlider and raises this
        /// handler again with the same amount.
        /// </summary>
        void OnPositiveValueChanged(float value) {
            var newAmount = Mathf.RoundToInt(value);
            if (newAmount == positiveAmount) {
                return;
            }
            positiveAmount = newAmount;
            RefreshSlidersValues();
            RefreshLowerText();
        }

        void RefreshLowerText() {
            lowerText.text = GetLowerText();
        }

        string GetLowerText() {
            // Random mode shows both counts. Manual mode shows pick instructions that include the
            // current left-mouse-button text from InputService.
            return randomButton.IsOn()
                ? GetText("WorldUI_CustomGames_SeasonalEffects_Slider", positiveAmount, GetNegativeAmount())
                : GetText("WorldUI_CustomGames_SeasonalEffects_Pick", MB.InputService.GetLMBText());
        }

        public List<SeasonalEffect> GetSeasonalEffects() {
            // Returns the panel's own list object, not a copy.
            return randomButton.IsOn()
                ? null
                : picked;
        }

        public int GetPositiveAmount() {
            return randomButton.IsOn()
                ? positiveAmount
                : 0;
        }

        public int GetNegativeAmount() {
            // With random mode off, both amounts report 0 because the picked list defines the
            // effects.
            return randomButton.IsOn()
                ? Config.maxSeasonalEffects - positiveAmount
                : 0;
        }

        public void SetLayout(List<SeasonalEffect> picked, int positiveAmount, int negativeAmount) {
            // The list is copied, and a null list becomes an empty one. The checks below read the
            // parameter, not the field, so a null saved list restores random mode.
            this.picked = picked == null
                ? new List<SeasonalEffect>()
                : picked.ToList();
            this.positiveAmount = positiveAmount;
            SetUpRandomToggle(isOn: picked == null);
            SwitchContent(isRandom: picked == null);
            SetUpSlots();
            RefreshSlidersValues();
            RefreshLowerText();
        }

        void EditorSetUp() {
            this.EnsureComponent(ref randomButton, "Toggle");
            this.EnsureComponent(ref pickButton, "Manual/PickButton");
            this.EnsureComponent(ref positiveSlider, "Random/PositiveSlider");
            // The negative slider sits inside the positive slider in the hierarchy.
            this.EnsureComponent(ref negativeSlider, "Random/PositiveSlider/NegativeSlider");
            this.EnsureComponent(ref lowerText, "Label");
            EnsureComponent(ref randomContent, "Random");
            EnsureComponent(ref manualContent, "Manual");
            this.EnsureArray(ref slots);
        }

    }

}
