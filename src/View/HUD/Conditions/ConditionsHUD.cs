/*
 * Fills a HUD panel with the biome's active conditions, its deposit goods, its tree goods and its
 * soil grade each time the object is enabled. It hides the panel instead when services aren't
 * loaded or a tutorial biome is running. Each list follows the same pattern: slots are taken or
 * created by index, surplus slots are hidden, and only the effects count sets the panel height.
 */
using System.Collections.Generic;
using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Tooltips;
using Rendania.WorldMap.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Rendania.View.HUD.Conditions
{
	public class ConditionsHUD : GameMB
	{
		[SerializeField] TMP_Text soilText;
		[SerializeField] SimpleVerticalResizer resizer;
		[SerializeField] List<EffectSlot> effectsSlots;
		[SerializeField] List<WorldFieldResourceSlot> resourceSlots;
		[SerializeField] List<WorldFieldResourceSlot> foodSlots;


		void OnEnable()
		{
			// Hiding when services aren't loaded keeps the setup calls below from reading biome
			// and service state before it exists.
			if (!MB.Services.Loaded || TutorialService.IsAnyTutorial(Biome))
			{
				Hide();
				return;
			}

			SetUpEffects();
			SetUpTrees();
			SetUpResources();
			SetUpGrass();
			Show();
		}


		void SetUpEffects()
		{
			int idx = 0;
			var conditions = EffectsService.GetAllConditions();
			foreach (var condition in conditions)
			{
				// Each effect slot gets the condition and its positive flag, so the slot can style
				// helpful and harmful conditions differently.
				this.GetOrCreate(effectsSlots, idx++).SetUp(condition, condition.IsPositive);
			}

			this.HideRest(effectsSlots, idx);
			// Only the effects count drives the resizer; the resource and tree lists don't change
			// the panel height.
			resizer.Resize(idx);
		}

		void SetUpResources()
		{
			int idx = 0;
			var goods = Biome.GetDepositsGoods();
			foreach (var good in goods)
			{
				this.GetOrCreate(resourceSlots, idx++).SetUp(good);
			}

			this.HideRest(resourceSlots, idx);
		}

		void SetUpTrees()
		{
			int idx = 0;
			var goods = Biome.GetTreesGoods();
			foreach (var good in goods)
			{
				// Tree goods are written into the foodSlots list, so that list is paired with
				// trees by position, not by its name.
				this.GetOrCreate(foodSlots, idx++).SetUp(good);
			}

			this.HideRest(foodSlots, idx);
		}

		void SetUpGrass()
		{
			soilText.SetText(GetGrassText());
		}

		string GetGrassText()
		{
			// When the fitness service reports no grass on the map, the localized "none" text
			// replaces the biome's soil grade.
			return FitnessService.NoGrassOnMap() ? GetText(Texts.None) : Biome.soilGrade.Text;
		}

		void Show()
		{
			SetActive(true);
		}

		void Hide()
		{
			SetActive(false);
		}

		#region Editor

		void EditorSetUp()
		{
			this.EnsureComponent(soilText, out soilText, path: "Soil/Text");
			this.EnsureArray(effectsSlots, out effectsSlots);
			this.EnsureArray(foodSlots, out foodSlots, path: "Food");
			this.EnsureArray(resourceSlots, out resourceSlots, path: "Resources");
		}

		#endregion

	}
}
