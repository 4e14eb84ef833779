/*
 * A plain orders button that is clickable only once any order has started. A click sends false on
 * OrdersPopupRequested, with no guard against repeats. The tooltip shows the orders label plus any
 * input binding text for the orders popup.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class SimpleOrdersPopupButton : GameMB
    {
        [SerializeField] Button button;
        [SerializeField] SimpleTooltipRemoteTrigger tooltipTrigger;

        void Start()
        {
            StartButton();
            StartTooltip();
            SetUpUpdate(SelfUpdate, true);
        }

        void StartTooltip()
        {
            tooltipTrigger.SetUp(GetTooltipDesc);
        }


        void StartButton()
        {
            button.onClick.AddListener(ShowPopup);
        }

        void SelfUpdate()
        {
            // Rechecked each frame, so the button unlocks in the frame the first order starts.
            button.interactable = OrdersService.WasAnyOrderStarted();
        }

        void ShowPopup()
        {
            GameBlackboardService.OrdersPopupRequested.OnNext(false);
        }
        
        string GetTooltipDesc()
        {
            return GetText("GameUI_Orders") + InputService.GetOptionalControlDisplayString(InputConfig.OrdersPopup);
        }


        void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(tooltipTrigger, out tooltipTrigger);
        }
    }
}
