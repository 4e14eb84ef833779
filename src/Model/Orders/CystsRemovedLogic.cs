/*
 * Order objective counting cysts removed until minAmount is reached. Each OnCystRemoved call adds
 * one and nothing lowers the count. Picking requires active blight and the rainpunk perk.
 */
using System;

namespace Rendania.Model.Orders
{
	[Serializable]
	public class CystsRemovedLogic : OrderLogic
	{
		public int minAmount;

		public bool startWithCurrentValue;

		public override OrderLogicType Type => OrderLogicType.CystsRemoved;

		public override bool Timed => false;

		public override UnityEngine.Sprite Icon => Config.cystsRemovedIcon;

		public override UnityEngine.Sprite TypeIcon => null;

		public override string DisplayName => Config.cystsRemovedLogicName.Text;

		public override string Description => GetText(Config.cystsRemovedLogicDesc.key, minAmount);

		public override string GetAmountText()
		{
			return minAmount.ToString();
		}

		public override string GetAmountText(ObjectiveState state)
		{
			return Rendania.Services.Serviceable.RichTextService.GetRichRangeText(state.amount, minAmount);
		}

		public override void InitState(ObjectiveState state)
		{
			// With the flag, earlier removals from the game stats count too, e.g. 3 already burned
			// and minAmount 5 leaves two to go; without it InitState keeps the count as the state
			// holds it.
			if (startWithCurrentValue)
			{
				state.amount = Rendania.Services.Serviceable.StateService.Stats.cystsBurned;
			}
		}

		public override bool IsCompleted(ObjectiveState state)
		{
			return state.amount >= minAmount;
		}

		public override void Complete()
		{
		}

		public void OnCystRemoved(ObjectiveState state)
		{
			state.amount++;
		}

		public override bool CanBePicked()
		{
			if (Rendania.Services.Serviceable.ConditionsService.IsBlightActive())
			{
				return Rendania.Services.Serviceable.MetaPerksService.IsRainpunkEnabled();
			}
			return false;
		}
	}
}
