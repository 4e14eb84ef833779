/*
 * Shows one order objective as an icon, an optional type icon and an amount counter, all read from
 * an OrderLogic and, when one is given, its ObjectiveState. A SetUp overload fills the visuals
 * once. The counter can also be refreshed every frame when selfUpdate is set. Hovering opens the
 * shared objective tooltip for the logic, and leaving or disabling the slot closes it again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using MB;
using UniRx;
using Rendania.Model;
 using Rendania.Model.Orders;
using Rendania.Services;

namespace Rendania.View.HUD.Orders
{
    public class ObjectiveSlot : GameMB, IPointerEnterHandler, IPointerExitHandler, ISlot
    {
        [SerializeField] Image icon;
        [SerializeField] Image typeIcon;
        [SerializeField] TMP_Text counter;
        [SerializeField] bool showTooltip = true;
        /// <summary>
        /// When true, Update rewrites the counter every frame, so a changing amount stays current
        /// without another SetUp call.
        /// </summary>
        [SerializeField] bool selfUpdate;

        OrderLogic logic;
        ObjectiveState state;
        /// <summary>
        /// Records whether this slot opened the shared tooltip, so OnDisable closes it only in that
        /// case.
        /// </summary>
        bool showingTooltip;

        public void SetUp(OrderLogic logic, ObjectiveState state)
        {
            this.logic = logic;
            this.state = state;

            SetUpIcon();
            SetUpCounter();
            SetUpLogicType();
            SetActive(true);
        }

        /// <summary>
        /// This overload assigns only the logic, so the state field keeps whatever it held before.
        /// </summary>
        public void SetUp(OrderLogic logic)
        {
            this.logic = logic;

            SetUpIcon();
            SetUpCounter();
            SetUpLogicType();
            SetActive(true);
        }

        void SetUpIcon()
        {
            icon.sprite = logic.Icon;
        }

        void SetUpCounter()
        {
            // With no state the logic reports its amount alone; with a state it can report
            // progress against that objective.
            counter.text = state == null
                ? logic.GetAmountText() : logic.GetAmountText(state);
            // Hides the counter's parent when the amount text counts as none, so an empty badge is
            // not drawn.
            counter.SetParentActive(counter.text.IsNotNone());
        }

        void Update()
        {
            if (!selfUpdate)
                return;

            SetUpCounter();
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            if (showTooltip)
                ShowTooltip();
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            if (showTooltip)
                HideTooltip();
        }

        public OrderLogic GetLogic()
        {
            return logic;
        }

        public ObjectiveState GetState()
        {
            return state;
        }

        void ShowTooltip()
        {
            showingTooltip = true;
            GetTooltip()?.Show(RectTransform, logic);
        }

        void HideTooltip()
        {
            GetTooltip()?.Hide(RectTransform);
            showingTooltip = false;
        }

        void SetUpLogicType()
        {
            typeIcon.sprite = logic.TypeIcon;
            // The type badge's parent is shown only when the logic has a type sprite.
            typeIcon.SetParentActive(logic.TypeIcon != null);
        }

        /// <summary>
        /// A slot disabled while hovered gets no exit event, so the tooltip it opened is closed
        /// here.
        /// </summary>
        void OnDisable()
        {
            if (showingTooltip)
                HideTooltip();
        }

        OrderObjectiveTooltip GetTooltip()
        {
            return TooltipsService.Get<OrderObjectiveTooltip>();
        }

        /// <summary>
        /// Fills the serialized references from fixed child paths, which the prefab hierarchy must
        /// match.
        /// </summary>
        void EditorSetUp()
        {
            this.EnsureComponent("Icon", out icon);
            this.EnsureComponent("LogicType/Icon", out typeIcon);
            this.EnsureComponent("Counter/Text", out counter);
        }
    }
}
