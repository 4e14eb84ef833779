/*
 * Perk effect that subtracts amount from the trade state's progress offset on each application. It
 * counts as positive only when amount is negative. It shows no amount text, uses the override icon
 * and claims no impact on buildings.
 */
using Rendania.Model.Effects;
using UnityEngine;

namespace Rendania.Model.Orders
{
	[CreateAssetMenu(menuName = "Rendania/Effects/Merchants Reproach")]
	public class MerchantsReproachEffectModel : EffectModel
	{
		[Range(0f, 1000f)]
		public int amount;

		public override bool IsPerk => true;

		public override bool IsPositive => amount < 0;

		protected override void OnApply(EffectContextType contextType, int contextId)
		{
			SO.StateService.Trade.progressOffset -= amount;
		}

		public override string GetAmountText()
		{
			return null;
		}

		protected override Sprite GetDefaultIcon()
		{
			return overrideIcon;
		}

		protected override Color GetTypeColor()
		{
			return SO.Settings.RewardColorProductionSpeed;
		}

		public override bool HasImpactOn(Rendania.Buildings.BuildingModel building)
		{
			return false;
		}
	}
}
