/*
 * World event logic that lets the player pick a modifier for the event's field. Execution posts a
 * pick request to a popup stream and awaits its result. On a non-null pick it removes the price
 * from meta currency, removes the event, and requests that the chosen modifier be spawned on the
 * same field. Execution requires the full price to be available.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model.Meta;
using Rendania.Services;
using Rendania.WorldMap;
using Rendania.WorldMap.Controllers;
using Rendania.WorldMap.UI.ModifierPick;
using UnityEngine;

namespace Rendania.Model.WorldEvents
{
    public class ModifierPickWorldEventLogic : WorldEventLogic
    {
        [Space(20)]
        [Header("Logic")]
        [SerializeField] private MetaCurrencyRef[] price;

        protected override string TypeHeader => "=== Modifier Pick Logic ===";

        protected override string GetTextSourcesInfo() => "Sources: price";

        public override bool CanBeExecuted() => MetaEconomyService.Have(price);

        public override string GetExecutionBlockReason()
        {
            // Finds the first price entry not covered by current currency. If every entry is
            // affordable, First throws, so call this only after CanBeExecuted returns false.
            var ref_ = price.First(mc => !MetaEconomyService.Have(mc.ToCurrency()));
            return GetText("CycleEffect_BlockedReason_Currency", ref_.amount, ref_.currency.good.GetNameWithIcon());
        }

        protected override ITextArgSource GetTextArgSource(int sourceIndex)
        {
            if (!price.HasIndex(sourceIndex))
                return null;

            return price[sourceIndex];
        }

        public override string GetResultDescription() => null;

        protected override async UniTask<bool> OnExecution(WorldEventState state)
        {
            var request = CreateRequest(state);

            WorldBlackboardService.ModifierPickPopupRequested.OnNext(request);

            // Execution stays suspended until whoever handles the popup completes the request's
            // task.
            var result = await request.task.Task;

            // A null result leaves the currency and the event untouched and reports false.
            if (result == null)
                return false;

            // Currency is removed only after a pick is made, and before the event removal and
            // spawn requests are sent.
            RemoveCurrency();

            RemoveEvent(state);

            SpawnModifier(state, result);

            return true;
        }

        private ModifierPickRequest CreateRequest(WorldEventState state) => new(state.@field);

        private void RemoveCurrency() => MetaEconomyService.Remove(price);

        private void SpawnModifier(WorldEventState state, ModifierModel modifier)
        {
            WorldBlackboardService.OnModifierSpawnRequeted.OnNext(new ModifierSpawnRequest()
            {
                field = state.@field,
                model = modifier
            });
        }

        protected override void OnExecutionCanceled(WorldEventState state) { }

        protected override void OnGameStarted(WorldEventState state) { }

        protected override void OnGameFinished(WorldEventState state, bool hasWon) { }

        public override CycleEffectModel[] GetEffects() => EmptyEffectsArray;
    }
}
