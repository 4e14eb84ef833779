/*
 * Defines an order objective that counts workshops with an unlocked rainpunk engine, optionally
 * only those whose model uses one rainpunk type. When rainpunkType is null, every text method
 * picks the "any" variant of the key; otherwise it uses the typed key and reads the type's water
 * data. InitState fills the count from the live workshops only when startWithCurrentValue is set.
 * Update recounts all workshops on every call and overwrites state.amount, so progress can fall as
 * well as rise. IsCompleted compares that count against amount.
 */
using System;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class EnginesAmountLogic : OrderLogic
    {
        public Sprite icon;

        public bool startWithCurrentValue;
        /// <summary>
        /// The inspector limits the required number of workshops to 1 through 10.
        /// </summary>
        [Range(1, 10)]
        public int amount;
        /// <summary>
        /// Null means any engine type. AnyType() tests for this, and each text method then takes
        /// the generic key, so it never reads rainpunkType.water.
        /// </summary>
        [AllowedNull]
        public BuildingRainpunkModel rainpunkType;

        public override OrderLogicType Type => OrderLogicType.EnginesAmount;
        public override bool Timed => false;
        public override Sprite Icon => icon;
        public override Sprite TypeIcon => null;
        public override string DisplayName => GetDisplayName();
        public override string Description => GetDescription();

        string GetDisplayName()
        {
            if (AnyType())
                return GetText(Config.anyEnginesAmountName.key);

            return GetText(Config.enginesAmountName.key, rainpunkType.water.displayName);
        }

        string GetDescription()
        {
            if (AnyType())
                return GetText(Config.anyEnginesAmountDesc.key, amount);

            return GetText(Config.enginesAmountDesc.key, amount, rainpunkType.water.GetNameWithIcon());
        }

        public override string GetObjectiveText(ObjectiveState state)
        {
            if (AnyType())
                return GetText(Config.anyEnginesAmountObjective.key, GetAmountText(state));

            return GetText(Config.enginesAmountObjective.key, GetAmountText(state), rainpunkType.water.GetNameWithIcon());
        }

        public override string GetAmountText()
            => amount.ToString();

        public override string GetAmountText(ObjectiveState state)
            => RichTextService.GetRichRangeText(state.amount, amount);

        public override void InitState(ObjectiveState state)
        {
            if (!startWithCurrentValue)
                return;

            // Completion is set straight away, so an order that is already met starts done. For
            // example, 3 matching workshops with amount 3 gives completed = true.
            state.amount = CalculateAmount();
            state.completed = IsCompleted(state);
        }

        int CalculateAmount()
            => BuildingsService.Workshops.Values.Count(IsMatching);

        bool IsMatching(Workshop workshop)
            => IsUnlocked(workshop) && IsMatchingType(workshop);

        bool IsUnlocked(Workshop workshop)
            => workshop.state.rainpunkUnlocked;

        /// <summary>
        /// A null type matches every workshop, so then only the unlocked check filters.
        /// </summary>
        bool IsMatchingType(Workshop workshop)
            => rainpunkType == null || workshop.model.rainpunk == rainpunkType;

        public override bool IsCompleted(ObjectiveState state)
            => state.amount >= amount;

        public override void Complete()
        {
        }

        /// <summary>
        /// Does a full recount rather than a change by one, so unlocking or losing engines is
        /// reflected on the next call.
        /// </summary>
        public void Update(ObjectiveState state)
            => state.amount = CalculateAmount();

        /// <summary>
        /// Offered only while the rainpunk meta perk is enabled.
        /// </summary>
        public override bool CanBePicked()
            => MetaPerksService.IsRainpunkEnabled();

        bool AnyType()
            => rainpunkType == null;
    }
}
