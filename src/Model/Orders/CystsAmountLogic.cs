/*
 * Order objective met while the number of active cysts is at least minAmount. InitState seeds the
 * count from the blight service's global total, then OnCystSpawned and OnCystRemoved move it by
 * one per event. It can be picked only when blight is active and the rainpunk perk is enabled.
 */
using System;

namespace Rendania.Model.Orders
{
	[Serializable]
	public class CystsAmountLogic : OrderLogic
	{
		public int minAmount;

		public override OrderLogicType Type => OrderLogicType.CystsAmount;

		public override bool Timed => false;

		public override UnityEngine.Sprite Icon => Config.cystsAmountIcon;

		public override UnityEngine.Sprite TypeIcon => null;

		public override string DisplayName => Config.cystsAmountLogicName.Text;

		public override string Description => GetText(Config.cystsAmountLogicDesc.key, minAmount);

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
			state.amount = Rendania.Services.Serviceable.BlightService.GetGlobalActiveCysts();
		}

		public override bool IsCompleted(ObjectiveState state)
		{
			return state.amount >= minAmount;
		}

		public override void Complete()
		{
		}

		public void OnCystSpawned(ObjectiveState state)
		{
			state.amount++;
		}

		public void OnCystRemoved(ObjectiveState state)
		{
			// No lower bound; the count stays in step only if every spawn and removal is reported
			// here.
			state.amount--;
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
