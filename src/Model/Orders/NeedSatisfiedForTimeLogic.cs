/*
 * Tracks a timed objective: keep at least amount villagers impacted by the need's effect for time
 * seconds. Update is given a frame delta. It re-sums the impacted villagers over all races, sets
 * complying, and advances complyTime only while state.canCount is true, resetting it to zero
 * otherwise. IsCompleted compares complyTime with time.
 */
using System;
using System.Linq;
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders;

[Serializable]
public class NeedSatisfiedForTimeLogic : NeedLogic
{
	[Header("Time")]
	public float time;

	public override OrderLogicType Type => OrderLogicType.NeedSatisfiedForTime;

	public override bool Timed => true;

	public override Sprite Icon => need?.presentation?.GetIcon();

	public override Sprite TypeIcon => Config?.needSatisfiedForTimeLogicIcon;

	public override string DisplayName => GetName();

	public override string Description => GetDescription();

	public override bool HasStoredAmount => need.presentation.IsGoodBased;

	public override int GetStoredAmount => need.presentation.GetAmount();

	private string GetName()
	{
		return GetText(Config.needSatisfiedForTimeName.key, need.DisplayName);
	}

	private string GetDescription()
	{
		return GetText(Config.needSatisfiedForTimeDesc.key, need.DisplayName, amount, time);
	}

	public override string GetAmountText()
	{
		return amount.ToString();
	}

	public override string GetAmountText(ObjectiveState state)
	{
		// The progress text is chosen in order: the done text once completed, a countdown while
		// the timer runs, and otherwise the current count against the target. Example: time 120
		// and complyTime 45 show a 75-second countdown.
		if (state.completed)
		{
			return DoneText;
		}
		if (state.complyTime > 0f)
		{
			return Serviceable.RichTextService.GetMinSecTimer(time - state.complyTime);
		}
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
			// Any frame in which canCount is false drops the accumulated time to zero, so the
			// duration must be held in one unbroken stretch.
			state.complyTime = (state.canCount ? (state.complyTime + delta) : 0f);
		}
	}

	private int GetCurrentAmount()
	{
		// Sums, for every race, the number of villagers the resolve service reports as impacted by
		// the need's effect.
		return Serviceable.RacesService.Races.Sum((RaceModel r) => Serviceable.ResolveService.GetAmountOfImpacted(r.Name, need.effect));
	}
}
