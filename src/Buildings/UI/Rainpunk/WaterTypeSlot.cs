/*
 * Shows a water type's icon and gives its tooltip the water's display name and description. The
 * tooltip callbacks read the stored water when the tooltip is shown, so SetUp must run before the
 * tooltip opens. SetUp can be called again to switch to another water.
 */
using Rendania.View.HUD;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Rainpunk
{
	public class WaterTypeSlot : GameMB
	{
		[SerializeField] private Image waterIcon;
		[SerializeField] private SimpleTooltipRemoteTrigger waterTrigger;

		private Model.WaterModel water;


		private void Start()
		{
			StartTriggers();
		}


		private void StartTriggers()
		{
			waterTrigger.SetUp(GetWaterTooltipHeader, GetWaterTooltipDesc);
		}


		public void SetUp(Model.WaterModel water)
		{
			this.water = water;

			SetUpWater();
		}


		private void SetUpWater()
		{
			waterIcon.sprite = water.Icon;
		}


		private string GetWaterTooltipHeader()
		{
			return water.displayName.Text;
		}


		private string GetWaterTooltipDesc()
		{
			return water.description.Text;
		}


		protected virtual void EditorSetUp()
		{
			EnsureComponent(waterTrigger, out waterTrigger);
			EnsureComponent(waterIcon, out waterIcon, "Mask/Image");
		}
	}
}
