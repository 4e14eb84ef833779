/*
 * Defines a timed objective: keep at least amount workshops whose engine at engineIndex is above
 * engineLevel. Update recounts those workshops and sets complying. It then adds delta to
 * complyTime while state.canCount holds and resets it to zero otherwise. IsCompleted reports done
 * once complyTime reaches time or the state is already completed. After that, Update returns early
 * and the state stays frozen.
 */
using System;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.Services;
using Rendania.View;
using UnityEngine;
using Rendania.Buildings;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class EnginesLevelForTimeLogic : OrderLogic
    {
        public int amount;
        public int engineIndex;
        public int engineLevel;
        public float time;

        public override OrderLogicType Type => OrderLogicType.EnginesLevelForTime;
        public override bool Timed => true;
        public override Sprite Icon => Config?.enginesLevelForTimeIcon;
        public override Sprite TypeIcon => null;
        public override string DisplayName => GetText(Config.enginesLevelForTimeName.key, GetEngineLevelIndexText());
        /// <summary>
        /// engineIndex is zero-based, so it is shown plus one; index 0 reads as engine 1.
        /// </summary>
        public override string Description => GetText(Config.enginesLevelForTimeDesc.key, amount, engineIndex + 1, GetEngineLevelIndexText(), time);

        /// <summary>
        /// Renders the level as a Roman numeral when TextsService asks for it.
        /// </summary>
        string GetEngineLevelIndexText()
            => (engineLevel).ToRoman(TextsService.ShouldUseRoman());

        public override string GetAmountText()
            => amount.ToString();

        public override string GetAmountText(ObjectiveState state)
            => GetAmountTimeText(state, time, amount);

        public override void InitState(ObjectiveState state)
            => state.amount = GetCurrentAmount();

        /// <summary>
        /// A completed state stays complete even if complyTime is later reset.
        /// </summary>
        public override bool IsCompleted(ObjectiveState state)
            => state.completed || state.complyTime >= time;

        public override void Complete()
        {
        }

        public void Update(ObjectiveState state, float delta)
        {
            if (state.completed)
                return;

            state.amount = GetCurrentAmount();
            state.complying = state.amount >= amount;
            // Resetting to 0 means the time must build up again in full after any interruption of
            // canCount.
            state.complyTime = state.canCount
                ? state.complyTime + delta
                : 0;
        }

        int GetCurrentAmount()
            => BuildingsService.Workshops.Values.Count(ShouldCount);

        bool ShouldCount(Workshop workshop)
        {
            if (!workshop.state.rainpunkUnlocked)
                return false;

            // Workshops without an engine at this index are skipped, which keeps the indexer below
            // in range.
            if (!workshop.state.engines.HasIndex(engineIndex))
                return false;

            // The comparison is strict. With engineLevel 1, an engine at level 1 does not count
            // and one at level 2 does.
            return workshop.state.engines[engineIndex].level > engineLevel;
        }

        public override bool CanBePicked()
            => MetaPerksService.IsRainpunkEnabled();
    }
}
