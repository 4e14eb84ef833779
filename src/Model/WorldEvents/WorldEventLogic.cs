/*
 * Abstract base for world event behaviour. Public entry points such as Execute, CancelExecution,
 * GameStarted and GameFinished forward to abstract hooks that each subclass fills in. Protected
 * helpers post removal, field-click and analytics messages, or record rewards in the current cycle
 * state. Description and tooltip text are built from localization keys whose arguments come from
 * text sources chosen by index through GetTextArgSource. The preview properties catch any
 * exception from text building and return placeholder text instead.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.Model.Meta;
using Rendania.Services;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Model.WorldEvents
{
    [Serializable]
    public abstract class WorldEventLogic : Serviceable
    {
        [SerializeField, Space(20)] private LocaText desc;
        [SerializeField, Space(16)] private LocaText tooltip;
        /// <summary>
        /// Each entry selects a source by index and which of its texts to insert. ConvertAll keeps
        /// the array's order in the resulting argument list.
        /// </summary>
        [SerializeField] private WorldEventTextArg[] descArgs = Array.Empty<WorldEventTextArg>();
        [SerializeField] private WorldEventTextArg[] tooltipArgs = Array.Empty<WorldEventTextArg>();

        /// <summary>
        /// A shared empty array returned by logics that have no reward effects.
        /// </summary>
        protected static readonly CycleEffectModel[] EmptyEffectsArray = Array.Empty<CycleEffectModel>();
        /// <summary>
        /// A reusable, already-completed task holding true, returned by logics whose execution
        /// finishes synchronously.
        /// </summary>
        protected static readonly UniTask<bool> CompletedTask = new(true);


        protected abstract string TypeHeader { get; }

        private string DescriptionPreview => GetDescriptionPreview();

        private string TooltipPreview => GetTooltipPreview();


        /// <summary>
        /// Read from WorldStateService on every access, so subclasses always see the current cycle.
        /// </summary>
        protected CycleState Cycle => WorldStateService.Cycle;

        protected abstract string GetTextSourcesInfo();

        /// <summary>
        /// Returning null by default makes every argument render as a no-source placeholder unless
        /// a subclass maps indexes to sources.
        /// </summary>
        protected virtual ITextArgSource GetTextArgSource(int sourceIndex) => null;

        public abstract string GetResultDescription();

        /// <summary>
        /// True by default; the goal logic narrows this to its goal's unlock check.
        /// </summary>
        public virtual bool CanBeDrawn() => true;

        public abstract bool CanBeExecuted();

        public abstract string GetExecutionBlockReason();

        protected abstract void OnGameStarted(WorldEventState state);

        protected abstract void OnGameFinished(WorldEventState state, bool hasWon);

        protected abstract UniTask<bool> OnExecution(WorldEventState state);

        protected abstract void OnExecutionCanceled(WorldEventState state);

        public abstract CycleEffectModel[] GetEffects();

        public string GetDescription()
        {
            return GetText(desc.key, CreateTextArgs(descArgs));
        }

        public string GetTooltipDescription()
        {
            return GetText(tooltip.key, CreateTextArgs(tooltipArgs));
        }

        public void GameStarted(WorldEventState state) => OnGameStarted(state);

        public void GameFinished(WorldEventState state, bool hasWon) => OnGameFinished(state, hasWon);

        /// <summary>
        /// The result is whatever the hook returns; for example, the modifier pick logic yields
        /// false when nothing was picked.
        /// </summary>
        public async UniTask<bool> Execute(WorldEventState state) => await OnExecution(state);

        public void CancelExecution(WorldEventState state) => OnExecutionCanceled(state);

        protected void RemoveEvent(WorldEventState state) => WorldBlackboardService.WorldEventRemovalRequested.OnNext(state);

        protected void ClickOnField(WorldEventState state)
            => WorldBlackboardService.OnPlayableFieldClicked.OnNext(WorldMapService.GetField(state.field));

        protected void SendResultAnalytics(WorldEventState state, bool hasWon)
            => WorldAnalyticsService.WorldEvents.SendEventResult(state, hasWon);

        protected void MarkToReward(WorldEventState state)
        {
            // Appends a result carrying the state's decision index and model; no duplicate check
            // is made.
            Cycle.eventsToReward.Add(new WorldEventResult {
                decisionIndex = state.decisionIndex,
                model = state.model
            });
        }


        private string GetDescriptionPreview()
        {
            // Any exception while formatting is logged as a warning and replaced by placeholder
            // text, so a half-configured asset still previews.
            try
            {
                return GetDescription();
            }
            catch (Exception e)
            {
                Log.Warning(e);
                return "- fill missing elements -";
            }
        }

        private string GetTooltipPreview()
        {
            try
            {
                return GetTooltipDescription();
            }
            catch (Exception e)
            {
                Log.Warning(e);
                return "- fill missing elements -";
            }
        }

        private string[] CreateTextArgs(WorldEventTextArg[] args)
        {
            return Array.ConvertAll(args, GetArg);
        }

        /// <summary>
        /// Negative indexes and indexes a subclass does not map both render a placeholder naming
        /// the index. For example, sourceIndex 5 on cycle-effects logic with 3 effects renders
        /// "&gt;no source 5&lt;".
        /// </summary>
        private string GetArg(WorldEventTextArg arg)
        {
            if (arg.sourceIndex < 0)
                return $">no source {arg.sourceIndex}<";

            var source = GetTextArgSource(arg.sourceIndex);
            if (source == null)
                return $">no source {arg.sourceIndex}<";

            // An argument type outside the listed cases throws NotImplementedException. The
            // preview properties catch it, but GetDescription and GetTooltipDescription do not.
            return arg.type switch {
                WorldEvenTextArgType.Amount => source.GetAmountText(),
                WorldEvenTextArgType.RawAmount => source.GetRawAmountText(),
                WorldEvenTextArgType.Description => source.GetDescription(),
                WorldEvenTextArgType.Dynamic0 => source.GetDynamicText(0),
                WorldEvenTextArgType.Dynamic1 => source.GetDynamicText(1),
                WorldEvenTextArgType.Dynamic2 => source.GetDynamicText(2),
                WorldEvenTextArgType.Dynamic3 => source.GetDynamicText(3),
                WorldEvenTextArgType.Dynamic4 => source.GetDynamicText(4),
                _ => throw new NotImplementedException(arg.type.ToString())
            };
        }
    }
}
