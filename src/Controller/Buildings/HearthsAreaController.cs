/*
 * Toggles range overlays on all hearths in response to blackboard events. A request shows the area
 * on each hearth whose fire is on. A release, the removal of a finished Hearth, or the closing of
 * a building panel hides the areas on every hearth, lit or not.
 */
using Rendania.Buildings;
using Rendania.Services;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Buildings
{
public class HearthsAreaController : GameMB
{
    private void Start()
    {
        CallWhenGameReady(SetUp);
    }

    private void SetUp()
    {
        PrepareForEvents();
    }

    private void PrepareForEvents()
    {
        GameBlackboardService.OnHearthAreaRequested
            .Subscribe(ShowAreas)
            .AddTo(this);
        
        GameBlackboardService.OnHearthAreaReleased
            .Subscribe(HideAreas)
            .AddTo(this);        
        
        GameBlackboardService.FinishedBuildingRemoved
            .Where(b => b is Hearth)
            .Subscribe(HideAreas)
            .AddTo(this); 
        
        GameBlackboardService.OnBuildingPanelClosed
            .Subscribe(HideAreas)
            .AddTo(this); 
    }

    private void ShowAreas()
    {
        foreach (var hearth in BuildingsService.Hearths.Values)
        {
            // Hearths whose fire is out are left without an overlay.
            if(hearth.IsFireOn())
                hearth.view.ShowArea(hearth);
        }
    }

    private void HideAreas()
    {
        // Every hearth is hidden, so hiding is correct even if some were never shown.
        foreach (var hearth in BuildingsService.Hearths)
        {
            hearth.Value.view.HideArea();
        }
    }
}
}
