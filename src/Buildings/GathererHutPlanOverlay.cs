/*
 * Deposit highlighting for the hut goes through DepositsService: Show requests it and OnHide
 * requests its removal. Footprint tiles are simply unmarked.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
  public class GathererHutPlanOverlay : BuildingPlanOverlay
  {
    private GathererHut hut;

    public void Show(GathererHut hut)
    {
      this.hut = hut;
      SetUp(hut);
      Highlight();
    }

    private void Highlight()
    {
      DepositsService.OnHighlightRequested.OnNext(hut);
    }

    private void Unhiglight()
    {
      DepositsService.OnUnhiglightRequested.OnNext(hut);
    }

    protected override void HideLastFrameTile(int x, int y)
    {
      GetField(x, y).UnMark();
    }

    protected override void OnHide()
    {
      Unhiglight();
    }
  }
}
