/*
 * Displays an active order in the orders panel with its name, its rewards, one ObjectiveSlot per
 * objective, a track toggle and a complete button. Show stores the order's model and state, fills
 * the parts that do not change, marks the order as seen and runs one Update at once, so the slot
 * is correct before it becomes visible. After that, Update runs every frame and refreshes the
 * objectives, whether the button can be pressed and its text (a countdown for orders that can
 * fail). Clicks on complete and on tracking are passed to OrdersService.
 */
using System.Collections.Generic;
using Rendania.Model;
 using Rendania.Model.Orders;
using MB;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.Orders
{
    public class OrderActiveSlot : GameMB
    {
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text buttonText;
        [SerializeField] Button completeButton;
        [SerializeField] GameObject readyToCompleteContent;
        [SerializeField] Toggle trackToggle;

        [SerializeField] Image bg;

        [SerializeField] EffectSlot reputationReward;
        [SerializeField] List<ParticleSystem> completeButtonEffects;
        [SerializeField] List<EffectSlot> rewards;

        [SerializeField] List<ObjectiveSlot> objectives;

        /// <summary>
        /// Background sprites are picked in SetUpBG by whether the order can be failed.
        /// </summary>
        [Header("Manual Refs")]
        [SerializeField] Sprite regularBG;
        [SerializeField] Sprite timedBG;

        OrderModel model;
        OrderState state;

        void Start()
        {
            // AddTo ties both subscriptions to this object, so they are disposed when it is
            // destroyed.
            completeButton.OnClickAsObservable().Subscribe(Complete).AddTo(this);
            trackToggle.OnValueChangedAsObservable().Subscribe(SwitchTracking).AddTo(this);
        }

        public void Show(OrderState state, OrderModel model)
        {
            this.model = model;
            this.state = state;

            SetUpTexts();
            SetUpRewards();
            // Showing the order in this slot is what marks it as seen.
            SetAsSeen();
            SetUpToggle();
            SetUpBG();

            // Called directly so objectives and the button are filled in the same frame the slot
            // is activated.
            Update();
            SetActive(true);
        }

        void SetUpTexts()
        {
            nameText.text = model.displayName.Text;
        }

        void SetUpRewards()
        {
            SetUpEffects(rewards, model.GetRewards(state));
            reputationReward.SetUp(model.reputationReward);
        }

        void SetUpObjectives()
        {
            // The i-th logic is paired with state.objectives[i]; the index is incremented inside
            // the indexer, so both advance together.
            var logics = model.GetLogics(state);
            var i = 0;
            foreach(var l in logics)
                GetOrCreate(objectives, i).SetUp(l, state.objectives[i++]);

            // Slots left over from an order with more objectives are hidden; for example, 2 logics
            // shown after 4 hide slots 2 and 3.
            HideRest(objectives, i);
        }

        void Update()
        {
            SetUpObjectives();
            UpdateDeliverButton();
            UpdateDeliverText();
        }

        void UpdateDeliverButton()
        {
            completeButton.interactable = OrdersService.CanComplete(state, model);
            // The ready-to-complete highlight follows the button's interactable flag exactly.
            readyToCompleteContent.SetActive(completeButton.interactable);
        }

        void Complete()
        {
            OrdersService.CompleteOrder(state, model);
            // Effects play right after the service call, whatever the order's state is then.
            ShowCompletedEffect();
        }

        void ShowCompletedEffect()
        {
            foreach (var fs in completeButtonEffects)
                fs.Play();
        }

        void SwitchTracking(bool isOn)
        {
            // Setting isOn in SetUpToggle also fires this handler, so the guard skips the service
            // call when the state already matches.
            if (state.tracked == isOn)
                return;

            OrdersService.SwitchOrderTracking(state, isOn);
        }

        void SetUpToggle()
        {
            trackToggle.isOn = state.tracked;
        }

        void SetAsSeen()
        {
            state.seen = true;
        }

        void UpdateDeliverText()
        {
            buttonText.text = GetButtonText();
        }

        void SetUpBG()
        {
            bg.sprite = model.canBeFailed ? timedBG : regularBG;
        }

        string GetButtonText()
        {
            // Orders that cannot fail show a deliver label, either the default text or the model's
            // custom text; orders that can fail show the time left instead.
            if (!model.canBeFailed)
            {
                if (!model.hasCustomDeliverText)
                    return GetText("GameUI_Orders_Deliver");
                else
                    return model.customDeliverText.Text;
            }

            return GetText("GameUI_Orders_TimeLeft", RichTextService.GetMinSecTimer(state.timeLeft));
        }

        void EditorSetUp()
        {
            this.EnsureComponent("Name", out nameText);
            this.EnsureComponent("BG/Paper BG", out bg);
            this.EnsureComponent("CompleteButton", out completeButton);
            this.EnsureComponent("RewardSlot", out reputationReward);
            this.EnsureComponent("TrackToggle", out trackToggle);
            // This object reference goes through the base EnsureComponent with the field's current
            // value and a child name.
            EnsureComponent(readyToCompleteContent, out readyToCompleteContent, "ReadyToComplete");
            this.EnsureComponent("CompleteButton/Text", out buttonText);
            this.EnsureArray("Rewards", out rewards);
            this.EnsureArray("Objectives", out objectives);
            this.EnsureArray("CompleteButton", out completeButtonEffects);

            // The slot starts hidden until Show activates it.
            SetActive(false);
        }
    }
}
