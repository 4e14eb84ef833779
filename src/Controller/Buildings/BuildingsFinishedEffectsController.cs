/*
 * Shows the base class's timed effect when a building is finished, only for models with
 * showFinishedEffect set, using the biome's finished-effect prefabs and duration.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using UniRx;

namespace Rendania.Controller.Buildings
{
	public class BuildingsFinishedEffectsController : BaseBuildingsEffectsController
	{
		protected override float Lenght => BiomService.Graphics.buildingFinishedEffectsLenght;

		protected override IEnumerable<WorldMap.BuildingSizeAsset> EffectsPrefabs =>
			BiomService.Graphics.buildingFinishedEffects;

		protected override void PrepareForEvents()
		{
			GameBlackboardService.BuildingFinished.Subscribe(TryShowingEffect).AddTo(this);
		}

		protected override bool ShouldShowFor(Building building) =>
			building.BuildingModel.showFinishedEffect;
	}
}
