/*
 * Shows a range overlay around one gatherer hut at a time while that hut's area is requested. At
 * setup it creates one hidden GridArea for each distinct maxDistance found among the gatherer hut
 * models, so huts that share a distance also share an instance. A request event turns on the
 * matching area and records the hut. From then on, every frame Update moves the area onto that
 * hut. The area is hidden when the release event arrives or when the hut is gone or destroyed.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.MapTools;
using Rendania.Services;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Buildings
{
public class GathererHutsAreaController : GameMB
{
    /// <summary>
    /// Keyed by maxDistance using exact float equality, so an area is reused only for models with
    /// identical distances.
    /// </summary>
    private readonly Dictionary<float, GridArea> areas = new Dictionary<float, GridArea>();
    
    [SerializeField]
    private GridArea prefab;

    private GridArea currentArea;
    private GathererHut currentHut;

    private void Start()
    {
        CallWhenGameReady(SetUp);
    }

    private void SetUp()
    {
        PrepareAreas();
        PrepareForEvents();
    }

    private void PrepareAreas()
    {
        foreach (var model in MB.Settings.Buildings)
        {
            if(!(model is GathererHutModel gathererModel))
                continue;
            // A second model with the same distance is skipped, so each distance gets exactly one
            // instance.
            if(areas.ContainsKey(gathererModel.maxDistance))
                continue;
            
            areas.Add(gathererModel.maxDistance, CreateNewArea(gathererModel.maxDistance));
        }
    }

    private GridArea CreateNewArea(float maxDistance)
    {
        var area = Instantiate(prefab, transform);
        
        area.SetUp(maxDistance);
        area.SetActive(false);
        
        return area;
    }

    private void PrepareForEvents()
    {
        GameBlackboardService.OnGathererAreaRequested
            .Subscribe(ShowArea)
            .AddTo(this);
        
        GameBlackboardService.OnGathererAreaReleased
            .Subscribe(HideArea)
            .AddTo(this);
    }

    private void ShowArea(GathererHut hut)
    {
        // A hut whose distance was not among the models at setup has no area, so its request is
        // ignored.
        if(!areas.ContainsKey(hut.model.maxDistance))
            return;
        
        currentArea = areas[hut.model.maxDistance];
        currentArea.SetActive(true);

        currentHut = hut;
        // Update is called directly so the area is placed on the hut at once instead of on the
        // next frame.
        Update();
    }

    /// <summary>
    /// Both fields are cleared whatever hut is passed, so any release hides the area currently
    /// shown.
    /// </summary>
    private void HideArea(GathererHut hut)
    {
        currentHut = null;
        
        currentArea?.SetActive(false);
        currentArea = null;
    }



    private void Update()
    {
        CheckForHiding();

        if (currentHut != null && currentArea != null)
        {
            currentArea.UpdatePositon(currentHut);
        }
    }

    /// <summary>
    /// Only acts while an area is shown. A missing or destroyed hut hides it before Update would
    /// try to reposition it.
    /// </summary>
    private void CheckForHiding()
    {
        if (currentArea == null)
            return;
        
        if (currentHut == null || currentHut.Destroyed)
        {
            HideArea(currentHut);
        }
    }
}
}
