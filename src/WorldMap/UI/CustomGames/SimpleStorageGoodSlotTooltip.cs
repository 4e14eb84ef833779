/*
 * Tooltip for editing one good's storage preferences. Show stores the good, fills in its name,
 * description, icon and trade value, and sets both toggles from the stored prefs. It writes the
 * current limit into the field, animates in at the target, and focuses the field when auto focus
 * is on. Every toggle change and every typed number is saved right away, and cancel or background
 * clicks only hide the tooltip without undoing anything.
 */
using System.Linq;
using Rendania.Buildings.UI;
using Rendania.Model;
using Rendania.View;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class SimpleStorageGoodSlotTooltip : Tooltip
    {
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text descText;
        [SerializeField] TMP_Text labelText;
        [SerializeField] Image icon;
        [SerializeField] Button cancelButton;
        [SerializeField] Button backgroundButton;
        [SerializeField] TMP_InputField inputField;
        [SerializeField] ToggleButton limitToggle;
        [SerializeField] ToggleButton trackedToggle;

        Good good;

        public void Show(RectTransform target, Good good)
        {
            this.good = good;

            SetUpGoods();
            SetUpToggles();
            SetUpInitialValues();
            AnimateShow(target);
            SelectInput();
        }

        void SetUpGoods()
        {
            var goodModel = MB.Settings.GetGood(good);
            nameText.text = goodModel.displayName.Text;
            descText.text = goodModel.SimpleDescription;
            // n2 gives two decimals with group separators, so 1234.5 shows as 1,234.50 in an
            // English culture, followed by the currency icon text.
            labelText.text = string.Format("{0:n2} {1}",
                TradeService.GetValueInCurrency(goodModel),
                MB.Prefabs.tradeCurrencyAlphaIconText);
            icon.sprite = goodModel.icon;
        }

        void SetUpToggles()
        {
            trackedToggle.SetUp(
                StoragePrefsService.IsTracked(good),
                OnTrackingChanged
            );
            limitToggle.SetUp(
                StoragePrefsService.IsLimitActive(good.name),
                OnLimitActivationChanged
            );
        }

        void SetUpInitialValues()
        {
            // Setting the text without notify keeps OnValueTyped from saving the limit again while
            // the field is being filled.
            inputField.SetTextWithoutNotify(GetLimit().ToString());
        }

        void Start()
        {
            StartButtons();
            SetUpInputField();
        }

        void StartButtons()
        {
            cancelButton.OnClickAsObservable().Subscribe(_ => Cancel()).AddTo(this);
            backgroundButton.OnClickAsObservable().Subscribe(_ => Hide()).AddTo(this);
        }

        void SetUpInputField()
        {
            // Added once in Start. The listener fires on every edit, so the limit is saved while
            // the player types.
            inputField.onValueChanged.AddListener(OnValueTyped);
        }

        void OnTrackingChanged(bool isOn)
        {
            if (isOn) StoragePrefsService.Track(good);
            else StoragePrefsService.Untrack(good);
        }

        void OnLimitActivationChanged(bool isOn)
        {
            if (isOn) StoragePrefsService.EnableLimit(good.name);
            else StoragePrefsService.DisableLimit(good.name);
        }

        void OnValueTyped(string text)
        {
            // Text for which IsNone holds sets the limit to 0. Text that does not parse as an int,
            // such as a lone minus sign, is ignored and the stored limit stays.
            if (text.IsNone())
            {
                OnValueSet(0);
                return;
            }

            if (int.TryParse(text, out var val)) OnValueSet(val);
        }

        void OnValueSet(int amount)
        {
            // Skips writing an unchanged value. Negative numbers are clamped, so typing -5 stores
            // 0.
            if (GetLimit() == amount)
                return;

            StoragePrefsService.SetLimit(good.name, Mathf.Max(0, amount));
        }

        int GetLimit() => StoragePrefsService.GetLimit(good.name);

        void SelectInput()
        {
            if (ClientPrefsService.TextboxAutoFocus.Value)
                inputField.Select();
        }

        public void Cancel()
        {
            Hide();
        }

        void Hide() => SetActive(false);

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            EnsureComponent(backgroundButton, out backgroundButton, "BG");
            EnsureComponent(cancelButton, out cancelButton, "Cancel");
            EnsureComponent(trackedToggle, out trackedToggle, "Good/Track/Toggle");
            EnsureComponent(limitToggle, out limitToggle, "Good/Limit/Toggle");
            EnsureComponent(inputField, out inputField, "Good/Limit/InputField");
            EnsureComponent(nameText, out nameText, "Good/Name");
            EnsureComponent(descText, out descText, "Good/Desc");
            EnsureComponent(labelText, out labelText, "Good/Label");
            EnsureComponent(icon, out icon, "Good/IconParent/Icon");
            SetActive(false);
        }
    }
}
