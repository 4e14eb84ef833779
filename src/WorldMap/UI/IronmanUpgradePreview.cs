/*
 * Preview variant for Ironman mode that takes its title from the upgrade's Ironman display name
 * and checks buyability through IronmanService affordability.
 */
using UnityEngine;
using Rendania.Model.Meta;
using Rendania.Services;
using TMPro;
using Rendania.View.UI;
using Rendania.Model;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
	public class IronmanUpgradePreview : CapitalUpgradePreview
	{
		protected override string GetDisplayName() => model.ironmanDisplayName.Text;

		protected override bool CanBeBought() => MB.IronmanService.CanAfford(model);
	}
}
