/*
 * Tracks an objective completed once a need has been satisfied amount times. The count is read
 * from the stats service on each Update rather than tallied locally. Picking rules come from
 * NeedLogic.
 */
using System;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders;

[Serializable]
public class NeedServedLogic : NeedLogic
{
	public override OrderLogicType Type => OrderLogicType.NeedServed;

	public override bool Timed => false;

	public override Sprite Icon => need?.presentation?.GetIcon();

	public override Sprite TypeIcon => Config?.needServedLogicIcon;

	public override string DisplayName => GetName();

	public override string Description => GetDescription();

	public override bool HasStoredAmount => need.presentation.IsGoodBased;

	public override int GetStoredAmount => need.presentation.GetAmount();

	private string GetName()
	{
		return GetText(Config.needSatisfiedName.key, need.DisplayName);
	}

	private string GetDescription()
	{
		// Returns null when no need is assigned. If the need has an order description key, that
		// text is formatted with amount; otherwise the need's plain description is used.
		if (need == null)
		{
			return null;
		}
		if (need.OrderDescription.key.IsNotNone())
		{
			return GetText(need.OrderDescription.key, amount);
		}
		return need.Description;
	}

	public override string GetAmountText()
	{
		return amount.ToString();
	}

	public override string GetAmountText(ObjectiveState state)
	{
		return Serviceable.RichTextService.GetRichRangeText(state.amount, amount);
	}

	public override void InitState(ObjectiveState state)
	{
	}

	public override bool IsCompleted(ObjectiveState state)
	{
		return state.amount >= amount;
	}

	public override void Complete()
	{
	}

	public void Update(ObjectiveState state)
	{
		// Overwrites the amount rather than incrementing it, so the state mirrors the stats total.
		state.amount = Serviceable.StatsService.GetSatisfiedNeedsAmount(need.Name);
	}
}
