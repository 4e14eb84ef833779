/*
 * Displays an order that cannot be taken yet. It shows either a countdown to the order's start
 * time with a progress bar, or locked content when the model names another order that must come
 * first. Show stores the state and model and runs Update once before activation. Update then
 * refreshes the timer every frame.
 */
using Rendania.Model.Orders;
using MB;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.Orders
{
    public class OrderLockedSlot : GameMB 
    {
        [SerializeField] TMP_Text timer;
        [SerializeField] GameObject timerContent;
        [SerializeField] GameObject lockedContent;
        [SerializeField] Image progressBar;

        OrderState state;
        OrderModel model;

        public void Show(OrderState state, OrderModel model)
        {
            this.state = state;
            this.model = model;
            
            Update();
            SetUpTextsParent();
            SetActive(true);
        }

        void Update()
        {
            UpdateTimer();
        }

        void UpdateTimer()
        {
            // The cooldown is the state's start time minus the current game time.
            var cooldown = state.startTime - GameTime;
            timer.text = RichTextService.GetMinSecTimer(state.startTime - GameTime);
            // The bar fills in proportion to the cooldown over 3600; for example, a cooldown of
            // 1800 gives 0.5, and a cooldown above 3600 gives more than 1.
            progressBar.fillAmount = cooldown / 3600f;
        }

        void SetUpTextsParent()
        {
            // The timer and locked contents are mutually exclusive, and the choice is made once in
            // Show rather than every frame.
            timerContent.SetActive(!IsLockedByOtherOrder());
            lockedContent.SetActive(IsLockedByOtherOrder());
        }

        bool IsLockedByOtherOrder()
        {
            // An order counts as locked by another when its model has an unlockAfter reference; a
            // null model counts as not locked.
            return model != null && model.unlockAfter != null;
        }

        void EditorSetUp()
        {
            this.EnsureComponent("Timer", out timer);
            EnsureComponent(timerContent, out timerContent, "TimerContent");
            EnsureComponent(lockedContent, out lockedContent, "LockedContent");
            this.EnsureComponent("ProgressBar", out progressBar);
        }
    }
}
