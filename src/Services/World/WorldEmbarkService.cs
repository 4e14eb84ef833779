/*
 * Handles embark preparation: it records the bonus preparation points spent on embarking, reports
 * the bonus points granted by cycle effects, and has the meta state rebuild embark bonuses once
 * world loading runs its callbacks.
 */
using Cysharp.Threading.Tasks;
using Rendania.Services.World;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Services.World
{
    public class WorldEmbarkService : Service, IWorldEmbarkService
    {
        private CycleEffectsState Effects => Serviceable.WorldStateService.CycleEffects;

        protected override UniTask OnLoading()
        {
            ScheduleEmbarkRegeneration();
            return base.OnLoading();
        }

        public void OnEmbark(WorldField field, int bonusPreparationPointsUsed)
        {
            Serviceable.WorldStateService.CycleConditions.bonusPreparationPointsUsed = bonusPreparationPointsUsed;
        }

        private void ScheduleEmbarkRegeneration()
        {
            // Registered as a loading callback, so the rebuild runs with the world loading
            // callbacks rather than during this service's own load.
            Serviceable.WorldServices.AddLoadingCallback(Serviceable.MetaStateService.RebuildEmbarkBonuses);
        }

        public int GetBonusPreparationPoints()
        {
            return Effects.bonusPreparationPoints;
        }
    }
}
