/*
 * Tracks a timed objective: keep at least villagersAmount villagers, each impacted by at least
 * needsAmount needs of one category, for time seconds. The category's needs are looked up once
 * from settings and cached. Update recounts villagers against that cache, sets complying, and
 * advances complyTime only while canCount is true, zeroing it otherwise.
 */
using System;
using System.Linq;
using Rendania.Characters.Villagers;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders;

[Serializable]
public class NeedsCategorySatisfiedForTimeLogic : OrderLogic
{
	public float time;

	public int needsAmount;

	public int villagersAmount;

	public NeedCategoryModel category;

	/// <summary>
	/// Filled lazily by EnsureCache. Unity does not serialize a private field without
	/// SerializeField, so a fresh or loaded instance starts with it null.
	/// </summary>
	private NeedModel[] needsCache;

	public override OrderLogicType Type => OrderLogicType.NeedsCategorySatisfiedForTime;

	public override bool Timed => true;

	public override Sprite Icon => category.icon;

	public override Sprite TypeIcon => Config?.needSatisfiedForTimeLogicIcon;

	public override string DisplayName => GetName();

	public override string Description => GetDescription();

	private string GetName()
	{
		return GetText(Config.needsCategorySatisfiedForTimeName.key, category.displayName);
	}

	private string GetDescription()
	{
		return GetText(Config.needsCategorySatisfiedForTimeDesc.key, category.displayName, needsAmount, villagersAmount, time);
	}

	public override string GetAmountText()
	{
		// The static amount text shows the villager target, not needsAmount.
		return villagersAmount.ToString();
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
		return Serviceable.RichTextService.GetRichRangeText(state.amount, villagersAmount);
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
			state.complying = state.amount >= villagersAmount;
			state.complyTime = (state.canCount ? (state.complyTime + delta) : 0f);
		}
	}

	private int GetCurrentAmount()
	{
		EnsureCache();
		int count = 0;
		// Example: with needsAmount 2 and category needs A, B and C, a villager impacted by A and
		// C counts, while one impacted only by B does not. With needsAmount 0, every villager
		// counts.
		foreach (Villager villager in Serviceable.VillagersService.Villagers.Values)
		{
			int impactedNeeds = 0;
			foreach (NeedModel needModel in needsCache)
			{
				if (villager.IsImpactedBy(needModel.effect))
				{
					impactedNeeds++;
				}
			}
			if (impactedNeeds >= needsAmount)
			{
				count++;
			}
		}
		return count;
	}

	private void EnsureCache()
	{
		if (needsCache == null)
		{
			// Categories are matched by reference against this order's category.
			needsCache = Serviceable.Settings.Needs.Where((NeedModel n) => n.category == category).ToArray();
		}
	}

	public override bool CanBePicked()
	{
		return true;
	}
}
