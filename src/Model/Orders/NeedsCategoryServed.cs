/*
 * Tracks an objective met when needs of one category have been satisfied amount times in total.
 * Update copies the category total from the stats service into the state, and IsCompleted compares
 * it with amount. The order can always be picked.
 */
using System;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders;

[Serializable]
public class NeedsCategoryServed : OrderLogic
{
	public NeedCategoryModel category;

	public int amount;

	public override OrderLogicType Type => OrderLogicType.NeedsCategoryServed;

	public override bool Timed => false;

	public override Sprite Icon => category?.icon;

	public override Sprite TypeIcon => Config?.needServedLogicIcon;

	public override string DisplayName => GetName();

	public override string Description => GetDescription();

	private string GetName()
	{
		// The name is formatted from the category name and the target amount.
		return GetText(Config.needsCategorySatisfiedName.key, category.displayName, amount);
	}

	private string GetDescription()
	{
		return GetText(Config.needsCategoryServedDesc.key, category.displayName, amount);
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
		// Replaces the amount rather than adding to it, so the state always matches the current
		// stats total.
		state.amount = Serviceable.StatsService.GetSatisfiedNeedsAmount(category);
	}

	public override bool CanBePicked()
	{
		return true;
	}
}
