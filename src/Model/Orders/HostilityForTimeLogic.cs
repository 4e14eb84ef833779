/*
 * Defines a timed objective: keep hostility at or above minLevel. InitState seeds state.amount
 * from HostilityService, and HostilityChanged overwrites it. Update sets complying and adds delta
 * to complyTime while state.canCount holds, resetting it otherwise. IsCompleted is true once
 * complyTime reaches time, after which Update stops changing the state.
 */
using System;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class HostilityForTimeLogic : OrderLogic
    {
        public int minLevel;
        public float time;
        public override OrderLogicType Type => OrderLogicType.HostilityForTime;
        public override bool Timed => true;
        public override Sprite Icon => Config?.hostilityIcon;
        public override Sprite TypeIcon => null;
        public override string DisplayName => GetName();
        public override string Description => GetDescription();

        string GetName()
            => GetText(Config.hostilityLogicName.key);

        string GetDescription()
            => GetText(Config.hostilityLogicDesc.key, minLevel, time);

        public override string GetAmountText()
            => minLevel.ToString();

        public override string GetAmountText(ObjectiveState state)
            => GetAmountTimeText(state, time, minLevel);

        public override void InitState(ObjectiveState state)
            => state.amount = HostilityService.Level.Value;

        /// <summary>
        /// A completed state stays done even if hostility later drops.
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

            // The threshold is inclusive. With minLevel 2, level 2 complies and level 1 does not.
            state.complying = state.amount >= minLevel;
            // Resetting to 0 means the whole duration must pass again after any break in canCount.
            state.complyTime = state.canCount
                ? state.complyTime + delta
                : 0;
        }

        public override bool CanBePicked()
            => true;
    }
}
