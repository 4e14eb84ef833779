/*
 * Workshop variant of the building preview. Show stores the WorkshopModel, fills one recipe slot
 * per recipe, resizes the recipe area to the recipe count and hides the spare slots, then runs the
 * shared ShowPreview. Workplaces come from the workshop's workplaces array.
 */
using Rendania.View;
using System.Collections.Generic;

namespace Rendania.Buildings.UI
{
	public class WorkshopPreview : BuildingPreview
	{
		[UnityEngine.SerializeField] private SimpleVerticalResizer resizer;
		[UnityEngine.SerializeField] private List<WorkshopRecipePreview> recipesSlots;

		private WorkshopModel workshop;


		public void Show(WorkshopModel workshop)
		{
			this.workshop = workshop;

			SetUpRecipesButtons();
			ShowPreview(workshop);
		}


		protected override int CountWorkplaces()
		{
			return workshop.workplaces.Length;
		}


		private void SetUpRecipesButtons()
		{
			int index = 0;
			foreach (var recipe in workshop.recipes)
			{
				GetOrCreate(recipesSlots, index++)
					.SetUp(workshop, recipe);
			}

			resizer.Resize(index);
			HideRest(recipesSlots, index);
		}


		protected override void EditorSetUp()
		{	
			base.EditorSetUp();
			EnsureComponent(resizer, out resizer, "Recipes");
			EnsureArray(recipesSlots, out recipesSlots);
		}
	}
}
