/*
 * Holds the per-cycle embark bonuses (extra effects, goods and villagers) in world state and keeps
 * the meta state's embark bonuses in step with them. Every change, and the reset at cycle end, is
 * followed by a call to rebuild embark bonuses, so the caravans show the new totals at once.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.Model.Meta;
using UniRx;

namespace Rendania.Services.World
{
    public class CycleEffectsService : Service, ICycleEffectsService
    {
        private Rendania.WorldMap.CycleEffectsState Effects => Serviceable.WorldStateService.CycleEffects;

        protected override Cysharp.Threading.Tasks.UniTask OnLoading()
        {
            PrepareForEvents();
            return base.OnLoading();
        }

        private void PrepareForEvents()
        {
            // Only the MapGenerationRequested phase of cycle end clears the effects; other phases
            // are filtered out.
            Serviceable.WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.MapGenerationRequested)
                .Subscribe(_ => OnCycleEnded())
                .AddTo(destroyDisposables);
        }

        private void OnCycleEnded()
        {
            // The new cycle starts from a fresh effects object, replaced on world state before the
            // rebuild runs.
            Serviceable.WorldStateService.WorldState.effects = new Rendania.WorldMap.CycleEffectsState();
            RebuildCaravans();
        }

        public void AddEmbarkEffect(string effect)
        {
            Effects.bonusEmbarkEffects.Add(effect);
            RebuildCaravans();
        }

        public void RemoveEmbarkEffect(string effect)
        {
            Effects.bonusEmbarkEffects.Remove(effect);
            RebuildCaravans();
        }

        public void ChangeEmbarkGoods(Rendania.Model.Good good)
        {
            Effects.bonusEmbarkGoods.Add(good);
            RebuildCaravans();
        }

        public void ChangeEmbarkVillagers(int amount)
        {
            // Adds to the running total; a negative amount lowers it, and no floor is applied
            // here.
            Effects.bonusEmbarkVillagers += amount;
            RebuildCaravans();
        }

        private void RebuildCaravans()
        {
            Serviceable.MetaStateService.RebuildEmbarkBonuses();
        }
    }
}
