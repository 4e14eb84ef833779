/*
 * Order objective summing the decoration score, not the number, of decorations in one tier.
 * InitState totals the score of existing decorations. DecorationFinished and DecorationRemoved
 * then add or subtract a model's score when the model has that tier. The order can always be
 * picked.
 */
using System;
using System.Linq;
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders
{
	[Serializable]
	public class DecorationTypeOwningLogic : OrderLogic
	{
		public DecorationTier tier;

		public int amount;

		public override OrderLogicType Type => OrderLogicType.DecorationTypeOwning;

		public override bool Timed => false;

		public override Sprite Icon => tier?.Icon;

		public override Sprite TypeIcon => null;

		public override string DisplayName => tier.displayName.Text;

		public override string Description => GetText(Config?.decorationsOwningDesc.key, amount, tier.displayName);

		public override string GetAmountText()
		{
			return amount.ToString();
		}

		public override string GetAmountText(ObjectiveState state)
		{
			return Rendania.Services.Serviceable.RichTextService.GetRichRangeText(state.amount, amount);
		}

		public override void InitState(ObjectiveState state)
		{
			state.amount = Rendania.Services.Serviceable.BuildingsService.Decorations.Values.Sum(GetDecorationScore);
		}

		/// <summary>
		/// Decorations without a tier or of another tier score 0, e.g. tier scores 3 and 2 plus an
		/// untiered one total 5.
		/// </summary>
		private int GetDecorationScore(Decoration d)
		{
			if (d.model.hasDecorationTier && tier == d.model.tier)
			{
				return d.model.decorationScore;
			}
			return 0;
		}

		public override bool IsCompleted(ObjectiveState state)
		{
			return state.amount >= amount;
		}

		public override void Complete()
		{
		}

		public void DecorationFinished(ObjectiveState state, DecorationModel model)
		{
			if (model.hasDecorationTier && tier == model.tier)
			{
				state.amount += model.decorationScore;
			}
		}

		public void DecorationRemoved(ObjectiveState state, DecorationModel model)
		{
			// Subtracts the same score DecorationFinished added, keeping the total consistent with
			// InitState's sum.
			if (model.hasDecorationTier && tier == model.tier)
			{
				state.amount -= model.decorationScore;
			}
		}

		public override bool CanBePicked()
		{
			return true;
		}
	}
}
