/*
 * Uses only the base footprint highlight. Clearing previous footprint tiles adds nothing further.
 */
namespace Rendania.Buildings
{
  public class HousePlanOverlay : BuildingPlanOverlay
  {
    public void Show(House house)
    {
      SetUp(house);
    }

    protected override void HideLastFrameTile(int x, int y)
    {
    }
  }
}
