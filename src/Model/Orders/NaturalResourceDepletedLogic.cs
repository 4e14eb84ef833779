/*
 * Counts natural resources depleted while the order is active. A caller invokes
 * NaturalResourceDepleted once per depletion, which adds one to the state's amount. The objective
 * completes when that tally reaches amount.
 */
using System;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders;

[Serializable]
public class NaturalResourceDepletedLogic : OrderLogic
{
	public int amount;

	public override OrderLogicType Type => OrderLogicType.NaturalResourceDepleted;

	public override bool Timed => false;

	public override Sprite Icon => Config?.naturalResourceDepletedIcon;

	public override Sprite TypeIcon => null;

	public override string DisplayName => GetText(Config.naturalResourceDepletedLogicName.key);

	public override string Description => GetText(Config.naturalResourceDepletedLogicDesc.key, amount);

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

	public void NaturalResourceDepleted(ObjectiveState state)
	{
		state.amount++;
	}

	public override bool CanBePicked()
	{
		return true;
	}
}
