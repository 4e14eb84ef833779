/*
 * Shows one tracked order in the HUD as a name, a list of objective lines and a deliver button,
 * and reports its size to the parent layout. SetUp stores the order's state and model along with
 * the parent's rebuild callback. Update then runs every frame, pushing the current objective
 * states into OrderHUDObjectiveSlot instances and refreshing the button and name. An objective
 * line that changes calls RebuildLayout, which lays out the lines again and then asks the parent
 * to rebuild. Hovering the tooltip trigger opens a rewards tooltip anchored to the deliver button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Services;
using MB;
using Rendania.Model;
 using Rendania.Model.Orders;
using Rendania.Services.UI;
using Rendania.View.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using Rendania.Model.State;

namespace Rendania.View.HUD.Orders
{
    public class OrderHUDSlot : GameMB, ISlot
    {
        [SerializeField] RectTransform rect;
        [SerializeField] TMP_Text nameText;
        [SerializeField] Button deliverButton;
        [SerializeField] TooltipTrigger tooltipTrigger;
        [SerializeField] List<OrderHUDObjectiveSlot> objectiveSlots;

        [Header("Settings")]
        [SerializeField] bool disableButton;
        [SerializeField] float padding = 10f;
        /// <summary>
        /// Top offset passed to the objectives' layout rebuild.
        /// </summary>
        [SerializeField] float slotsTopPadding = 20f;

        OrderState state;
        OrderModel model;
        Action rebuildCallback;

        bool showingTooltip;

        /// <summary>
        /// Layout code that uses RectTransform gets the serialized rect.
        /// </summary>
        public override RectTransform RectTransform => rect;

        void Start()
        {
            StartButtons();
            StartTooltipTrigger();
        }

        void StartButtons()
        {
            deliverButton.AddCallback(Deliver);
        }

        void StartTooltipTrigger()
        {
            tooltipTrigger.OnPointerEnter.Subscribe(_ => ShowTooltip());
            tooltipTrigger.OnPointerExit.Subscribe(_ => HideTooltip());
        }

        public void SetUp(OrderState state, OrderModel model, Action rebuildCallback)
        {
            this.state = state;
            this.model = model;
            this.rebuildCallback = rebuildCallback;
            
            // Update runs at once so the name, button and objectives are filled before the slot is
            // activated.
            Update();
            // A reused slot may still have a tooltip open for the previous order, so it is closed
            // here.
            TryHidingTooltip();
            SetActive(true);
            RebuildObjectives();
        }

        void Update()
        {
            // Update can run before SetUp has given a model, and does nothing then.
            if (model == null)
                return;
            
            UpdateObjectives();
            UpdateDeliverButton();
            UpdateName();
            RebuildObjectives();
        }

        void UpdateName()
        {
            nameText.text = GetNameText();
        }

        string GetNameText()
        {
            // Orders that can fail show their name followed by a minute:second timer in
            // parentheses.
            if (!model.canBeFailed)
                return model.displayName.Text;

            return $"{model.displayName} ({RichTextService.GetMinSecTimer(state.timeLeft)})";
        }

        void UpdateObjectives()
        {
            var logics = model.GetLogics(state);
            var i = 0;
            // The i-th logic is paired with state.objectives[i]; RebuildLayout is passed so a line
            // can trigger layout when its text changes.
            foreach (var l in logics)
                GetOrCreate(objectiveSlots, i)
                    .SetUp(l, state.objectives[i++], RebuildLayout);

            // Lines beyond the current objective count are hidden, so they add no height.
            HideRest(objectiveSlots, i);
        }

        void RebuildLayout()
        {
            RebuildObjectives();
            // The parent is told after the local layout, so it measures this slot's new size.
            rebuildCallback.Invoke();
        }

        void RebuildObjectives()
        {
            objectiveSlots.RebuildLayout(slotsTopPadding);
        }

        void UpdateDeliverButton()
        {
            deliverButton.SetActive(
                !disableButton && OrdersService.CanComplete(state, model)
            );
        }

        void Deliver()
        {
            OrdersService.CompleteOrder(state, model);
        }

        public override Vector2 GetRectSize()
        {
            if (!ActiveInHierarchy)
                return Vector2.zero;

            // The height is the name text's height plus every active objective line; for example,
            // a name of 30 and lines of 20 and 25 with padding 10 give 30 + 30 + 35 = 95.
            return new Vector2
            (
                rect.sizeDelta.x,
                nameText.rectTransform.sizeDelta.y +
                GetAllObjectivesHeight()
            );
        }

        float GetAllObjectivesHeight()
        {
            return objectiveSlots
                .Where(o => o.ActiveSelf)
                .Sum(obj => obj.GetRectSize().y + padding);
        }

        void ShowTooltip()
        {
            showingTooltip = true;

            GetTooltip()
                ?.Show(deliverButton.GetRectTransform(),
                    GetText("GameUI_Orders_Rewards"),
                    GetRewards(),
                    GetTooltipSettings());
        }

        /// <summary>
        /// The reputation reward is appended after the regular rewards, so it is listed last in the
        /// tooltip.
        /// </summary>
        IEnumerable<EffectModel> GetRewards()
        {
            return model.rewards.Append(model.reputationReward);
        }

        void HideTooltip()
        {
            GetTooltip()?.Hide(deliverButton.GetRectTransform());
            showingTooltip = false;
        }

        EffectsListTooltip GetTooltip()
        {
            return TooltipsService.Get<EffectsListTooltip>();
        }

        TooltipSettings GetTooltipSettings()
        {
           // Settings come from an optional override component on this object; without one, null
           // is passed to the tooltip.
           return GetComponent<TooltipSettingsOverride>()?.settings;
        }

        /// <summary>
        /// A slot disabled while hovered gets no exit event, so an open tooltip is closed here.
        /// </summary>
        void OnDisable()
        {
            if (showingTooltip)
                HideTooltip();
        }

        void TryHidingTooltip()
        {
            if (showingTooltip)
                HideTooltip();
        }

        /// <summary>
        /// Fills the serialized references from this object and from fixed child paths.
        /// </summary>
        void EditorSetUp()
        {
            this.EnsureComponent(out rect);
            this.EnsureComponent(out tooltipTrigger);
            this.EnsureComponent("NameText", out nameText);
            this.EnsureComponent("DeliverButton", out deliverButton);
            this.EnsureArray("Objectives", out objectiveSlots);
        }
    }
}
