/*
 * Tracks a timed objective: keep a race's resolve at or above amount for time seconds. Each Update
 * reads the rounded resolve from the resolve service into state.amount and sets complying from it.
 * It advances complyTime by delta while canCount holds and zeroes it otherwise. The order is
 * offered only when the race is present.
 */
using System;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders;

[Serializable]
public class RaceResolveForTimeLogic : OrderLogic
{
	public RaceModel race;

	public int amount;

	public float time;

	public override OrderLogicType Type => OrderLogicType.RaceResolveForTime;

	public override bool Timed => true;

	public override Sprite Icon => race.raceResolveIcon;

	public override Sprite TypeIcon => null;

	public override string DisplayName => GetName();

	public override string Description => GetDescription();

	private string GetName()
	{
		return GetText(Config.raceResolveForTimeName.key, race.pluralName.Text);
	}

	private string GetDescription()
	{
		return GetText(Config.raceResolveForTimeDesc.key, race.pluralName.Text, amount, time);
	}

	public override string GetAmountText()
	{
		return amount.ToString();
	}

	public override string GetAmountText(ObjectiveState state)
	{
		if (state.completed)
		{
			return DoneText;
		}
		if (state.complyTime > 0f)
		{
			return Serviceable.RichTextService.GetMinSecTimer(time - state.complyTime);
		}
		// Example: time 60 with complyTime 20 shows a 40-second countdown. With complyTime 0, the
		// current resolve is shown against amount.
		return Serviceable.RichTextService.GetRichRangeText(state.amount, amount);
	}

	public override void InitState(ObjectiveState state)
	{
		state.amount = GetCurrentAmount();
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

	public void Update(ObjectiveState state, float delta)
	{
		if (!state.completed)
		{
			state.amount = GetCurrentAmount();
			state.complying = state.amount >= amount;
			state.complyTime = (state.canCount ? (state.complyTime + delta) : 0f);
		}
	}

	private int GetCurrentAmount()
	{
		// The rounded resolve fits the integer state amount and compares directly with amount.
		return Serviceable.ResolveService.GetRoundedResolveFor(race.Name);
	}

	public override bool CanBePicked()
	{
		return Serviceable.RacesService.HasRace(race);
	}
}
