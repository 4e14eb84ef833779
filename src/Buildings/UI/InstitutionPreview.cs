/*
 * Institution variant of the building preview. Show stores the InstitutionModel, fills one recipe
 * slot per recipe and one slot per active effect, hides the spare slots, and then hands over to
 * the shared ShowPreview. CountWorkplaces reads the institution's workplaces array, so the
 * institution must be set before ShowPreview runs.
 */
using System.Collections.Generic;

namespace Rendania.Buildings.UI
{
	public class InstitutionPreview : BuildingPreview
	{
		[UnityEngine.SerializeField] private List<InstitutionRecipePreview> recipesSlots;
		[UnityEngine.SerializeField] private List<InstitutionEffectSlot> activeEffectsSlots;

		private InstitutionModel institution;


		public void Show(InstitutionModel institution)
		{
			this.institution = institution;

			// These steps run before ShowPreview, so its final layout rebuild includes the recipe
			// and effect rows.
			SetUpRecipesButtons();
			SetUpActiveEffectsSlots();
			ShowPreview(institution);
		}


		protected override int CountWorkplaces()
		{
			return institution.workplaces.Length;
		}


		private void SetUpRecipesButtons()
		{
			int index = 0;
			foreach (var recipe in institution.recipes)
			{
				GetOrCreate(recipesSlots, index++)
					.SetUp(recipe);
			}

			HideRest(recipesSlots, index);
		}


		private void SetUpActiveEffectsSlots()
		{
			int index = 0;
			foreach (var effect in institution.activeEffects)
			{
				GetOrCreate(activeEffectsSlots, index++)
					.SetUp(effect);
			}

			HideRest(activeEffectsSlots, index);
		}


		protected override void EditorSetUp()
		{
			base.EditorSetUp();
			EnsureArray(activeEffectsSlots, out activeEffectsSlots);
			EnsureArray(recipesSlots, out recipesSlots);
		}
	}
}
