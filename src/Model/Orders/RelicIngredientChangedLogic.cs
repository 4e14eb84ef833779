/*
 * Tracks an objective met when a relic of one model has a chosen good picked for one ingredient
 * slot, or when a relic of that model has already been resolved. Update adds the resolved relics
 * from stats to the active relics with a matching pick. Any total above zero completes the
 * objective, and the progress text caps it at 1.
 */
using System;
using System.Linq;
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders;

[Serializable]
public class RelicIngredientChangedLogic : OrderLogic
{
	public RelicModel model;

	public int ingredientIndex;

	public int goodIndex;

	public LocaText displayName;

	public LocaText description;

	public override OrderLogicType Type => OrderLogicType.RelicIngredientChanged;

	public override bool Timed => false;

	/// <summary>
	/// The icon is read from the first difficulty's first decision, so those entries must exist.
	/// </summary>
	public override Sprite Icon => model?.difficulties[0].decisions[0].RequriedGoods[ingredientIndex].goods[goodIndex].good.icon;

	public override Sprite TypeIcon => Config?.changeIngredientLogicIcon;

	public override string DisplayName => displayName.Text;

	public override string Description => description.Text;

	public override string GetAmountText()
	{
		return "1";
	}

	public override string GetAmountText(ObjectiveState state)
	{
		return Serviceable.RichTextService.GetRichRangeText(Mathf.Min(1, state.amount), 1);
	}

	public override void InitState(ObjectiveState state)
	{
	}

	public override bool IsCompleted(ObjectiveState state)
	{
		return state.amount > 0;
	}

	public override void Complete()
	{
	}

	public void Update(ObjectiveState state)
	{
		state.amount = CountFinishedRelic() + CountActiveRelics();
	}

	private int CountActiveRelics()
	{
		return Serviceable.BuildingsService.Relics.Values.Count(HasIngredientPicked);
	}

	private bool HasIngredientPicked(Relic relic)
	{
		// Only the first pickedGoods row is checked; its ingredientIndex entry holds the chosen
		// good's index. Example: ingredientIndex 1 and goodIndex 2 match when pickedGoods[0][1] is
		// 2.
		return relic.model == model && relic.state.pickedGoods[0][ingredientIndex] == goodIndex;
	}

	private int CountFinishedRelic()
	{
		// Resolved relics are matched by model name, while active ones are matched by model
		// reference.
		return Serviceable.StateService.Stats.relicsResolved.Count((Rendania.Model.State.RelicResolvedState r) => r.model == model.Name);
	}

	public override bool CanBePicked()
	{
		return true;
	}
}
