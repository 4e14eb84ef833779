/*
 * Tracks a timed objective: go time seconds without any natural resource being depleted. Update
 * marks the order as always complying and advances complyTime by delta while canCount is true. A
 * caller invokes NaturalResourceDepleted on each depletion, which restarts the timer.
 */
using System;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders;

[Serializable]
public class NoNaturalResourceDepletedForTimeLogic : OrderLogic
{
	public float time;

	public override OrderLogicType Type => OrderLogicType.NoNaturalResourceDepletedForTime;

	public override bool Timed => true;

	public override Sprite Icon => Config?.noNaturalResourceDepletedIcon;

	public override Sprite TypeIcon => null;

	public override string DisplayName => GetText(Config.noNaturalResourceDepletedLogicName.key);

	public override string Description => GetText(Config.noNaturalResourceDepletedLogicDesc.key, time);

	public override string GetAmountText()
	{
		return null;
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
		return null;
	}

	public override void InitState(ObjectiveState state)
	{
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

	public void NaturalResourceDepleted(ObjectiveState state)
	{
		// Example: with time 300 and complyTime 250, a depletion resets the timer to 0, so the
		// full 300 seconds must pass again.
		state.complyTime = 0f;
	}

	public void Update(ObjectiveState state, float delta)
	{
		if (!state.completed)
		{
			// Compliance is unconditional here; only a depletion or canCount being false
			// interrupts the timer.
			state.complying = true;
			state.complyTime = (state.canCount ? (state.complyTime + delta) : 0f);
		}
	}

	public override bool CanBePicked()
	{
		return true;
	}
}
