using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.Services;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Buildings
{
/// <summary>
/// Plays the upgrade effect on every hub that levels up; level downs show nothing.
/// </summary>
public class HubsEffectsManager : BaseBuildingsEffectsController
{
    protected override IEnumerable<WorldMap.BuildingSizeAsset> EffectsPrefabs  => GameMB.BiomService.Graphics.buildingUpgradedEffects;
    protected override float Lenght => GameMB.BiomService.Graphics.buildingUpgradedEffectsLenght;

    protected override void PrepareForEvents()
    {
        GameBlackboardService.OnHubLeveledUp
            .Subscribe(TryShowingEffect)
            .AddTo(this);
    }

    protected override bool ShouldShowFor(Building building)
    {
        return true;
    }
}
}
