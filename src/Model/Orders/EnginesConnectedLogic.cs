/*
 * Defines an order objective that requires a number of workshops with an unlocked rainpunk engine
 * of any type. InitState leaves the state alone, so progress comes only from Update, which
 * recounts every workshop on each call and overwrites state.amount.
 */
using System;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class EnginesConnectedLogic : OrderLogic
    {
        public int amount;

        public override OrderLogicType Type => OrderLogicType.EnginesConnected;
        public override bool Timed => false;
        public override Sprite Icon => Config.enginesConnectedIcon;
        public override Sprite TypeIcon => null;
        public override string DisplayName => Config.enginesConnectedName.Text;
        public override string Description => GetText(Config.enginesConnectedDesc.key, amount);

        public override string GetAmountText()
            => amount.ToString();

        public override string GetAmountText(ObjectiveState state)
            => RichTextService.GetRichRangeText(state.amount, amount);

        public override void InitState(ObjectiveState state)
        {
        }

        public override bool IsCompleted(ObjectiveState state)
            => state.amount >= amount;

        public override void Complete()
        {
        }

        /// <summary>
        /// Counts every workshop with rainpunkUnlocked. For example, 2 unlocked out of 5 workshops
        /// with amount 3 leaves the order open, and it can drop back if the count falls.
        /// </summary>
        public void Update(ObjectiveState state)
            => state.amount = BuildingsService.Workshops.Values.Count(w => w.state.rainpunkUnlocked);

        /// <summary>
        /// Offered only while the rainpunk meta perk is enabled.
        /// </summary>
        public override bool CanBePicked()
            => MetaPerksService.IsRainpunkEnabled();
    }
}
