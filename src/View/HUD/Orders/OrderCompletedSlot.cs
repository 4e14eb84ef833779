/*
 * Displays a finished order with its name, its effect rewards and its reputation reward. Show
 * stores the state and model, fills the name and reward slots once, then activates the slot;
 * nothing is refreshed after that.
 */
using Rendania.Model;
 using Rendania.Model.Orders;
using MB;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD.Orders
{
    public class OrderCompletedSlot : GameMB
    {
        [SerializeField] TMP_Text nameText;
        [SerializeField] EffectSlot reputationReward;
        [SerializeField] System.Collections.Generic.List<EffectSlot> rewards;

        OrderModel model;
        OrderState state;

        public void Show(OrderState state, OrderModel model)
        {
            this.state = state;
            this.model = model;

            SetUpTexts();
            SetUpRewards();
            SetActive(true);
        }

        void SetUpTexts()
        {
            nameText.text = model.displayName.Text;
        }

        void SetUpRewards()
        {
            // Rewards come from the model with the state passed in, so they are the ones resolved
            // for this order instance.
            SetUpEffects(rewards, model.GetRewards(state));
            reputationReward.SetUp(model.reputationReward);
        }

        /// <summary>
        /// Fills the serialized references from fixed child paths.
        /// </summary>
        void EditorSetUp()
        {
            this.EnsureComponent("Name", out nameText);
            this.EnsureComponent("RewardSlot", out reputationReward);
            this.EnsureArray("Rewards", out rewards);
        }
    }
}
