/*
 * Defines a timed objective: keep hostility at or below maxLevel. InitState seeds state.amount
 * from HostilityService, and HostilityChanged overwrites it on each push. Update, called with a
 * frame delta, sets complying and adds delta to complyTime while state.canCount holds, resetting
 * it to zero otherwise. IsCompleted becomes true once complyTime reaches time, and a completed
 * state is never updated again.
 */
using System;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class HostilityBelowForTimeLogic : OrderLogic
    {
        public int maxLevel;
        public float time;
        public override OrderLogicType Type => OrderLogicType.HostilityBelowForTime;
        public override bool Timed => true;
        public override Sprite Icon => Config?.hostilityBelowIcon;
        public override Sprite TypeIcon => null;
        public override string DisplayName => GetName();
        public override string Description => GetDescription();

        string GetName()
            => GetText(Config.hostilityBelowLogicName.key);

        string GetDescription()
            => GetText(Config.hostilityBelowLogicDesc.key, maxLevel, time);

        public override string GetAmountText()
            => maxLevel.ToString();

        public override string GetAmountText(ObjectiveState state)
            => GetAmountTimeText(state, time, maxLevel, true);

        public override void InitState(ObjectiveState state)
            => state.amount = HostilityService.Level.Value;

        /// <summary>
        /// A completed state stays done even if hostility later rises.
        /// </summary>
        public override bool IsCompleted(ObjectiveState state)
            => state.completed || state.complyTime >= time;

        public override void Complete()
        {
        }

        public void HostilityChanged(ObjectiveState state, int level)
            => state.amount = level;

        public void Update(ObjectiveState state, float delta)
        {
            if (state.completed)
                return;

            // The limit is inclusive. With maxLevel 3, level 3 complies and level 4 does not.
            state.complying = state.amount <= maxLevel;
            // Resetting to 0 means an interrupted period starts again from nothing. For example,
            // 50 of 60 seconds followed by a break gives 0.
            state.complyTime = state.canCount
                ? state.complyTime + delta
                : 0;
        }

        public override bool CanBePicked()
            => true;
    }
}
