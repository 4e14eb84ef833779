/*
 * Tracks an objective met when at least amount villagers hold a profession. InitState and Update
 * both overwrite the state with the count from the villagers service, so progress can fall as well
 * as rise. The order can always be picked.
 */
using System;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders;

[Serializable]
public class ProfessionAmountLogic : OrderLogic
{
	public ProfessionModel profession;

	public Sprite icon;

	public int amount;

	public override OrderLogicType Type => OrderLogicType.ProfessionAmount;

	public override bool Timed => false;

	public override Sprite Icon => icon;

	public override Sprite TypeIcon => null;

	/// <summary>
	/// The texts tolerate a null profession, but Update reads profession.Name directly.
	/// </summary>
	public override string DisplayName => GetText(Config.professionAmountLogicName.key, profession?.pluralName.Text);

	public override string Description => GetText(Config.professionAmountLogicDesc.key, amount, profession?.pluralName.Text);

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
		Update(state);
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
		state.amount = Serviceable.VillagersService.GetProfessionCount(profession.Name);
	}

	public override bool CanBePicked()
	{
		return true;
	}
}
