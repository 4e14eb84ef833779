/*
 * Tracks an objective met when some workshop allows a chosen alternative good in one ingredient
 * slot of a recipe. Update counts the workshops that both have the recipe and allow the good at
 * [ingredientIndex][goodIndex] of that recipe's state. Any count above zero completes the
 * objective.
 */
using System;
using System.Linq;
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders;

[Serializable]
public class IngredientChangedLogic : OrderLogic
{
	public WorkshopRecipeModel recipe;

	public int ingredientIndex;

	public int goodIndex;

	public LocaText displayName;

	public LocaText description;

	public override OrderLogicType Type => OrderLogicType.IngredientChanged;

	public override bool Timed => false;

	public override Sprite Icon => recipe?.requiredGoods[ingredientIndex].goods[goodIndex].good.icon;

	public override Sprite TypeIcon => Config?.changeIngredientLogicIcon;

	public override string DisplayName => displayName.Text;

	public override string Description => description.Text;

	public override string GetAmountText()
	{
		return "1";
	}

	public override string GetAmountText(ObjectiveState state)
	{
		// Clamped to 1 so that several matching workshops still show 1/1 rather than overshooting
		// the target.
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
		state.amount = CalculateAmount();
	}

	private int CalculateAmount()
	{
		return Serviceable.BuildingsService.Workshops.Values.Count(HasIngredientPicked);
	}

	private bool HasIngredientPicked(Workshop workshop)
	{
		// Contains is checked first, so GetRecipeState is only asked about recipes this workshop
		// actually has.
		return workshop.model.recipes.Contains(recipe) && workshop.GetRecipeState(recipe).ingredients[ingredientIndex][goodIndex].allowed;
	}

	public override bool CanBePicked()
	{
		return true;
	}
}
