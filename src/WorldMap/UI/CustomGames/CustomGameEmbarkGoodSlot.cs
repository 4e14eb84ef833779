/*
 * Edits the embark amount of one good through a text field and plus and minus buttons. SetUp binds
 * the slot to a Good and assigns new amounts to it, and GetGood hands that Good back to the panel.
 * Every change goes through OnValueChanged, which stores the amount, rewrites the field without
 * raising its change event, and re-evaluates both buttons against zero and the configured maximum.
 * Hovering shows the good's tooltip, and leaving hides it.
 */
using Rendania.Model;
using Rendania.Model.Configs.CustomGame;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.UI;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class CustomGameEmbarkGoodSlot : MB, ISlot
    {
        [SerializeField] private TMP_InputField input;
        [SerializeField] private Button plusButton;
        [SerializeField] private Button minusButton;
        [SerializeField] private TooltipTrigger tooltipTrigger;
        [SerializeField] private Image icon;
        [SerializeField] private TooltipSettingsOverride tooltipsSettings;

        private Good good;

        private CustomGameConfig Config => Settings.customGameConfig;

        private void Start()
        {
            StartButtons();
            StartTooltipTrigger();
            PrepareForInput();
        }

        private void StartButtons()
        {
            plusButton.AddCallback(OnPlusClicked);
            minusButton.AddCallback(OnMinusClicked);
        }

        private void StartTooltipTrigger()
        {
            tooltipTrigger.OnPointerEnter.Subscribe(OnPointerEnter).AddTo(this);
            tooltipTrigger.OnPointerExit.Subscribe(OnPointerExit).AddTo(this);
        }

        private void PrepareForInput()
        {
            input.onValueChanged.AddListener(OnInputChanged);
        }

        public void SetUp(Good good)
        {
            this.good = good;

            SetUpIcon();
            SetInputField();
            RefreshButtons();
            
            SetActive(true);
        }

        private void SetUpIcon()
        {
            icon.sprite = Settings.GetGoodIcon(good.name);
        }

        private void SetInputField()
        {
            // SetTextWithoutNotify keeps setup from triggering OnInputChanged.
            input.SetTextWithoutNotify(good.amount.ToString());
        }

        private void RefreshButtons()
        {
            // Plus is enabled below maxEmbarkGoodsAmount and minus above zero; for example, with a
            // maximum of 10, an amount of 10 disables plus and an amount of 0 disables minus.
            plusButton.interactable = good.amount < Config.maxEmbarkGoodsAmount;
            minusButton.interactable = good.amount > 0;
        }

        private void OnInputChanged(string text)
        {
            // Text that does not parse, such as an empty field or letters, is replaced by the
            // current amount.
            if (!int.TryParse(text, out int result))
            {
                OnValueChanged(good.amount);
                return;
            }

            // A different spelling of the same number, for example "05" when the amount is 5,
            // changes nothing and leaves the typed text as it is.
            if (result == good.amount)
            {
                return;
            }

            OnValueChanged(result);
        }

        /// <summary>
        /// Single path for every change source, so the stored amount, the field text and the
        /// buttons always agree.
        /// </summary>
        private void OnValueChanged(int amount)
        {
            good.amount = amount;
            input.SetTextWithoutNotify(amount.ToString());
            RefreshButtons();
        }

        private void OnPlusClicked()
        {
            // Steps by one; RefreshButtons disables whichever button would step past zero or the
            // maximum.
            OnValueChanged(good.amount + 1);
        }

        private void OnMinusClicked()
        {
            OnValueChanged(good.amount - 1);
        }

        private void OnPointerEnter()
        {
            // If the tooltip service returns no GoodTooltip, the hover does nothing.
            TooltipsService.Get<GoodTooltip>()?.Show(RectTransform, tooltipsSettings.settings, good);
        }

        private void OnPointerExit()
        {
            TooltipsService.Get<GoodTooltip>()?.Hide(RectTransform);
        }

        public Good GetGood() => good;

        private void EditorSetUp()
        {
            this.EnsureComponent(plusButton, out plusButton, "Amount/Plus");
            this.EnsureComponent(minusButton, out minusButton, "Amount/Minus");
            this.EnsureComponent(input, out input, "Amount/InputField");
            this.EnsureComponent(tooltipTrigger, out tooltipTrigger, "GoodSlot");
            this.EnsureComponent(tooltipsSettings, out tooltipsSettings, "GoodSlot");
            this.EnsureComponent(icon, out icon, "Good/Icon");
        }
    }
}
