/*
 * Tracks a timed objective: keep at least amount villagers of a race for time seconds. The count
 * is not re-queried each frame. InitState reads it once, and VillagerAdded and VillagerRemoved
 * then adjust it, so both callbacks must arrive for every change. Update sets complying from that
 * running count and advances complyTime while canCount holds.
 */
using System;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders;

[Serializable]
public class RaceAmountForTimeLogic : OrderLogic
{
	public RaceModel race;

	public int amount;

	public float time;

	public override OrderLogicType Type => OrderLogicType.RaceAmountForTime;

	public override bool Timed => true;

	public override Sprite Icon => race?.icon;

	public override Sprite TypeIcon => null;

	public override string DisplayName => GetName();

	public override string Description => GetDescription();

	private string GetName()
	{
		return GetText(Config.raceAmountForTimeName.key, race.pluralName.Text);
	}

	private string GetDescription()
	{
		return GetText(Config.raceAmountForTimeDesc.key, race.pluralName.Text, amount, time);
	}

	public override string GetAmountText()
	{
		return amount.ToString();
	}

	public override string GetAmountText(ObjectiveState state)
	{
		// The progress text comes from the base helper GetAmountTimeText, called with its final
		// flag false.
		return GetAmountTimeText(state, time, amount, false);
	}

	public override void InitState(ObjectiveState state)
	{
		state.amount = Serviceable.VillagersService.GetRaceAmount(race.Name);
	}

	public override bool IsCompleted(ObjectiveState state)
	{
		if (!state.completed)
		{
			return state.complyTime >= time;
		}
		return true;
	}

	public override void Complete()
	{
	}

	public void VillagerAdded(ObjectiveState state, RaceModel race)
	{
		// Only villagers of this order's race change the tally. The parameter shadows the field,
		// hence this.race.
		if (this.race == race)
		{
			state.amount++;
		}
	}

	public void VillagerRemoved(ObjectiveState state, RaceModel race)
	{
		if (this.race == race)
		{
			state.amount--;
		}
	}

	public void Update(ObjectiveState state, float delta)
	{
		if (!state.completed)
		{
			state.complying = state.amount >= amount;
			// Zeroed whenever canCount is false, so the headcount must be held continuously.
			state.complyTime = (state.canCount ? (state.complyTime + delta) : 0f);
		}
	}

	public override bool CanBePicked()
	{
		return Serviceable.RacesService.HasRace(race);
	}
}
