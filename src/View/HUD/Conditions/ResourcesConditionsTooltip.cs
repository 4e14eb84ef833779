/*
 * Tooltip version of the conditions panel. When shown over a target rect it fills the deposit and
 * tree slot lists from the current biome, sets the soil grade text, and then plays the tooltip's
 * show animation. The slot lists are reused across shows, and slots beyond the current good count
 * are hidden.
 */
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Tooltips;
using Rendania.WorldMap.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Rendania.View.HUD.Conditions
{
	public class ResourcesConditionsTooltip : Tooltip
	{

		[SerializeField] TMP_Text soilText;
		[SerializeField] System.Collections.Generic.List<WorldFieldResourceSlot> depositsSlots;
		[SerializeField] System.Collections.Generic.List<WorldFieldResourceSlot> treesSlots;

		public void Show(RectTransform target, TooltipSettings settings)
		{
			
			SetUpTrees();
			SetUpResources();
			SetUpGrass();
			// The animation runs last so the tooltip appears with its content already filled.
			AnimateShow(target, settings);
		}
		void SetUpResources()
		{
			int idx = 0;
			var goods = GameMB.Biome.GetDepositsGoods();


			foreach (var good in goods)
			{
				this.GetOrCreate(depositsSlots, idx++)
					.SetUp(good);
			}

			// Hiding from idx onward clears slots left over from an earlier show with more goods.
			this.HideRest(depositsSlots, idx);
		}

		void SetUpTrees()
		{
			int idx = 0;
			var goods = GameMB.Biome.GetTreesGoods();


			foreach (var good in goods)
			{
				this.GetOrCreate(treesSlots, idx++)
					.SetUp(good);
			}

			this.HideRest(treesSlots, idx);
		}

		void SetUpGrass()
		{
			soilText.SetText(GetGrassText());
		}

		string GetGrassText()
		{
			// As on the HUD, no grass on the map shows the "none" text instead of the soil grade.
			return GameMB.FitnessService.NoGrassOnMap() ? GetText(Texts.None) : GameMB.Biome.soilGrade.Text;
		}

		protected override void EditorSetUp()
		{
			base.EditorSetUp();


			this.EnsureComponent(soilText, out soilText, path: "Soil/Text");
			this.EnsureArray(treesSlots, out treesSlots, path: "Trees");
			this.EnsureArray(depositsSlots, out depositsSlots, path: "Deposits");

		}
	}
}
