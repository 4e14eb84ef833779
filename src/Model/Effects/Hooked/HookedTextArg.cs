/*
 * Resolves one text argument for a hooked effect's description. Source picks which of the effect's
 * lists to read (hooks, removalHooks, instantEffects or hookedEffects). SourceIndex picks the
 * element in that list. Type picks what is taken from the element: the amount text, the raw
 * amount, the description, the display name or one of the element's own description arguments.
 * Combinations that are not handled throw NotImplementedException.
 */
using System;

namespace Rendania.Model.Effects.Hooked
{
    [Serializable]
    public class HookedTextArg
    {
        /// <summary>
        /// Selects the list of the HookedEffectModel that sourceIndex points into.
        /// </summary>
        public SourceType source;
        public int sourceIndex;
        public TextArgType type;

        /// <summary>
        /// Example: source InstantEffect, sourceIndex 1 and type NestedArg2 read
        /// instantEffects[1].GetDescriptionArgument(2).
        /// </summary>
        public string GetArg(HookedEffectModel effect) =>
            type switch
            {
                TextArgType.Amount => GetFromAmount(effect),
                TextArgType.Description => GetFromDescription(effect),
                TextArgType.DisplayName => GetFromDisplayName(effect),
                TextArgType.RawAmount => GetFromRawAmount(effect),
                TextArgType.NestedArg0 => GetNestedArg(effect, 0),
                TextArgType.NestedArg1 => GetNestedArg(effect, 1),
                TextArgType.NestedArg2 => GetNestedArg(effect, 2),
                TextArgType.NestedArg3 => GetNestedArg(effect, 3),
                _ => throw new NotImplementedException(type.ToString())
            };

        /// <summary>
        /// Each branch indexes its list directly, so sourceIndex must be valid for the list named
        /// by source; an index outside it fails in the indexer.
        /// </summary>
        public string GetFromAmount(HookedEffectModel effect) =>
            source switch
            {
                SourceType.Hook => effect.hooks[sourceIndex].GetAmountText(),
                SourceType.RemovalHook => effect.removalHooks[sourceIndex].GetAmountText(),
                SourceType.InstantEffect => effect.instantEffects[sourceIndex].GetAmountText(),
                SourceType.HookedEffect => effect.hookedEffects[sourceIndex].GetAmountText(),
                _ => throw new NotImplementedException(type.ToString())
            };

        public string GetFromRawAmount(HookedEffectModel effect) =>
            source switch
            {
                SourceType.Hook => effect.hooks[sourceIndex].GetAmountText(),
                SourceType.RemovalHook => effect.removalHooks[sourceIndex].GetAmountText(),
                SourceType.InstantEffect => effect.instantEffects[sourceIndex].GetRawAmountText(),
                SourceType.HookedEffect => effect.hookedEffects[sourceIndex].GetRawAmountText(),
                _ => throw new NotImplementedException(type.ToString())
            };

        public string GetFromDescription(HookedEffectModel effect) =>
            source switch
            {
                SourceType.Hook => effect.hooks[sourceIndex].Description,
                SourceType.RemovalHook => effect.removalHooks[sourceIndex].Description,
                SourceType.InstantEffect => effect.instantEffects[sourceIndex].Description,
                SourceType.HookedEffect => effect.hookedEffects[sourceIndex].Description,
                _ => throw new NotImplementedException(type.ToString())
            };

        public string GetFromDisplayName(HookedEffectModel effect) =>
            source switch
            {
                SourceType.Hook => effect.hooks[sourceIndex].Description,
                SourceType.RemovalHook => effect.removalHooks[sourceIndex].Description,
                SourceType.InstantEffect => effect.instantEffects[sourceIndex].DisplayName,
                SourceType.HookedEffect => effect.hookedEffects[sourceIndex].DisplayName,
                _ => throw new NotImplementedException(type.ToString())
            };

        /// <summary>
        /// Only instant and hooked effects provide description arguments, so a Hook or RemovalHook
        /// source throws here.
        /// </summary>
        public string GetNestedArg(HookedEffectModel effect, int index) =>
            source switch
            {
                SourceType.InstantEffect => effect.instantEffects[sourceIndex].GetDescriptionArgument(index),
                SourceType.HookedEffect => effect.hookedEffects[sourceIndex].GetDescriptionArgument(index),
                _ => throw new NotImplementedException(type.ToString())
            };
    }
}
