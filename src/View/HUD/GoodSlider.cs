/*
 * A popup for picking an amount of one good, from zero up to good.amount, using a slider, a text
 * field, step buttons, the mouse wheel or an auto button. Every input path goes through
 * OnValueSet, which clamps the value, updates the slider and the field, and reports the amount to
 * the callback, so the caller sees each change as it happens. Show must run first because it
 * stores the good, the limits and the callback. Confirm reports once more and closes, Cancel
 * restores the initial amount before closing, and the background button closes without either.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD {
    public class GoodSlider : Tooltip {

        [Header("Good Slider")]
        [SerializeField] Image icon;
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text labelText;
        [SerializeField] TMP_Text descText;
        [SerializeField] Slider slider;
        [SerializeField] TMP_InputField inputField;
        [SerializeField] Button confirmButton;
        [SerializeField] Button cancelButton;
        [SerializeField] Button backgroundButton;
        [SerializeField] Button autoButton;
        [SerializeField] List<AmountButton> amountButtons;

        [SerializeField] float mouseScrollSensitivity = 1f;

        /// <summary>
        /// The amount last accepted by OnValueSet. initialAmount only seeds the display and serves
        /// Cancel.
        /// </summary>
        int currentAmount;
        int initialAmount;
        Good good;
        bool isSell;
        /// <summary>
        /// Given the good's name, returns the amount that the auto button applies.
        /// </summary>
        System.Func<string, int> autoSource;
        System.Action<int> callback;


        public void Show(
            RectTransform target,
            Good good,
            int initialAmount,
            bool isSell,
            System.Func<string, int> autoSource,
            System.Action<int> callback
        ) {
            this.good = good;
            this.initialAmount = initialAmount;
            this.autoSource = autoSource;
            this.callback = callback;
            this.isSell = isSell;
            ShowGood(Settings.GetGood(good));
            SetUpInitialValues();
            AnimateShow(target);
            SelectInput();
        }

        void ShowGood(GoodModel model) {
            icon.sprite = model.icon;
            nameText.SetText(model.displayName);
            labelText.SetText(GetLabel());
            descText.SetText(model.SimpleDescription);
        }

        void SetUpInitialValues() {
            slider.minValue = 0f;
            // Showing the initial amount moves the slider. The slider's change stream passes that
            // value to OnValueSet when it differs from currentAmount.
            slider.maxValue = good.amount;
            ShowAmount(initialAmount);
        }

        void Start() {
            StartButtons();
            SetUpSlider();
            SetUpInputField();
            SetUpAmountButtons();
        }

        void StartButtons() {
            confirmButton.OnClickAsObservable()
                .Subscribe(_ => Confirm())
                .AddTo(this);

            cancelButton.OnClickAsObservable()
                .Subscribe(_ => Cancel())
                .AddTo(this);

            backgroundButton.OnClickAsObservable()
                .Subscribe(_ => Hide())
                .AddTo(this);

            autoButton.OnClickAsObservable()
                .Subscribe(_ => OnAutoClicked())
                .AddTo(this);
        }

        void SetUpSlider() {
            slider.OnValueChangedAsObservable()
                .Where(value => !Mathf.Approximately(value, currentAmount))
                .Subscribe(v => OnValueSet(Mathf.RoundToInt(v)))
                .AddTo(this);
        }

        void SetUpInputField() {
            inputField.onValueChanged.AsObservable()
                .Subscribe(OnValueTyped)
                .AddTo(this);
        }

        void SetUpAmountButtons() {
            foreach (var button in amountButtons) {
                button.SetUp(ChangeValueBy);
            }
        }

        void ChangeValueBy(int amount) {
            OnValueSet(currentAmount + amount);
        }
        void OnValueTyped(string text) {
            // Text that does not parse, such as an empty field, is ignored rather than treated as
            // zero.
            if (int.TryParse(text, out int value)) {
                OnValueSet(value);
            }
        }
        void OnValueSet(int amount) {
            // The comparison happens before clamping. With good.amount 10 and current 10, typing
            // 15 passes this check, clamps to 10, rewrites the field to 10 and still calls the
            // callback.
            if (currentAmount == amount) {
                return;
            }
            currentAmount = Mathf.Clamp(amount, 0, good.amount);
            ShowAmount(currentAmount);
            callback.Invoke(currentAmount);
        }

        void ShowAmount(int amount) {
            slider.value = amount;
            inputField.text = amount.ToString();
        }

        void Confirm() {
            callback.Invoke(currentAmount);
            Hide();
        }

        void Update() {
            if (InputService.WasTriggered(InputConfig.Confirm, false)) {
                Confirm();
            }
            UpdateMouseInput();
        }

        void UpdateMouseInput() {
            // Any non-zero scroll moves by at least one step. A delta of 0.3 rounds up to +1, -0.3
            // rounds down to -1, and 2.4 gives +3.
            float delta = InputService.GetMouseScrollDelta() * mouseScrollSensitivity;
            if (Mathf.Approximately(delta, 0f)) {
                return;
            }
            ChangeValueBy(delta > 0f ? Mathf.CeilToInt(delta) : Mathf.FloorToInt(delta));
        }

        void SelectInput() {
            if (ClientPrefsService.TextboxAutoFocus.Value) {
                inputField.Select();
            }
        }

        /// <summary>
        /// Restoring goes through OnValueSet, so the callback learns of the initial amount before
        /// the popup closes.
        /// </summary>
        public void Cancel() {
            OnValueSet(initialAmount);
            Hide();
        }

        void Hide() => SetActive(false);

        string GetLabel() {
            var price = isSell
                ? TradeService.GetValueInCurrency(Settings.GetGood(good))
                : TradeService.GetBuyValueInCurrency(Settings.GetGood(good));
            // Formats the sell or buy price with two decimals, so 3.5 becomes 3.50, followed by
            // the currency icon text.
            return $"{price:n2} {Prefabs.tradeCurrencyAlphaIconText}";
        }

        void OnAutoClicked() {
            OnValueSet(autoSource(good.name));
        }

        protected override void EditorSetUp() {
            base.EditorSetUp();
            this.EnsureComponent(backgroundButton, out backgroundButton, "BG");
            this.EnsureComponent(confirmButton, out confirmButton, "Confirm");
            this.EnsureComponent(cancelButton, out cancelButton, "Cancel");
            this.EnsureComponent(autoButton, out autoButton, "Auto");
            this.EnsureComponent(slider, out slider, "AmountPicker/Slider");
            this.EnsureComponent(inputField, out inputField, "AmountPicker/Slider/InputField");
            this.EnsureComponent(icon, out icon, "Good/Icon");
            this.EnsureComponent(nameText, out nameText, "Good/Name");
            this.EnsureComponent(descText, out descText, "Good/Desc");
            this.EnsureComponent(labelText, out labelText, "Good/Label");
            this.EnsureArray(amountButtons, out amountButtons);
            SetActive(false);
        }
    }
}
