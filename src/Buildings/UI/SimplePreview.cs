/*
 * Building preview for plain buildings; it takes the workplace count from the building model.
 */
namespace Rendania.Buildings.UI
{
	public class SimplePreview : BuildingPreview
	{
		public void Show(BuildingModel building)
		{
			ShowPreview(building);
		}


		protected override int CountWorkplaces()
		{
			return building.WorkplacesCount;
		}
	}
}
