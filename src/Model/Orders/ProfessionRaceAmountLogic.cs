/*
 * Tracks an objective met when at least amount villagers of one race hold one profession. The
 * count comes from the villagers service on InitState and on each Update, overwriting the previous
 * value. The order is offered only when the race is present.
 */
using System;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders;

[Serializable]
public class ProfessionRaceAmountLogic : OrderLogic
{
	public ProfessionModel profession;

	public RaceModel race;

	public Sprite icon;

	public int amount;

	public override OrderLogicType Type => OrderLogicType.ProfessionRaceAmount;

	public override bool Timed => false;

	public override Sprite Icon => icon;

	public override Sprite TypeIcon => null;

	/// <summary>
	/// The name uses the profession's singular display name, while the description uses its plural
	/// name.
	/// </summary>
	public override string DisplayName => GetText(Config.professionRaceAmountLogicName.key, profession?.displayName.Text, race?.pluralName.Text);

	public override string Description => GetText(Config.professionRaceAmountLogicDesc.key, amount, profession?.pluralName.Text, race?.pluralName.Text);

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
		state.amount = Serviceable.VillagersService.GetProfessionCount(race.Name, profession.Name);
	}

	public override bool CanBePicked()
	{
		return Serviceable.RacesService.HasRace(race);
	}
}
