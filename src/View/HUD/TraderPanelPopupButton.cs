/*
 * A trader panel button that is clickable only while at least one trading post exists, rechecked
 * every frame. Its tooltip trigger is enabled only while the button is not clickable. A click
 * opens the TraderPanel instance with the current main visit.
 */
using Rendania.Buildings.UI.Trade;
using Rendania.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class TraderPanelPopupButton : GameMB
    {
        [SerializeField] Button button;
        [SerializeField] SimpleTooltipTrigger trigger;

        void Start()
        {
            StartButton();
            SetUpUpdate(SelfUpdate, true);
        }


        void StartButton()
        {
            button.onClick.AddListener(ShowPopup);
        }


        void SelfUpdate()
        {
            button.interactable = BuildingsService.TradingPosts.Count > 0;
            trigger.enabled = !button.interactable;
        }

        void ShowPopup()
        {
            TraderPanel.Instance.Show(TradeService.GetCurrentMainVisit(), false);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(trigger, out trigger);
        }
    }
}
