/*
 * Turns one configured source into a text argument for hooked-effect descriptions. GetArg reads
 * live progress and fire counts from a HookedEffectState, while GetPreviewArg takes them from a
 * preview provider; both pick a value by source and then format it. Ints become percentages or
 * plain numbers, and floats become percentages, timers or text in floatFormat. Indexes into the
 * effect's arrays use sourceIndex, and hook-state indexes use stateIndex when overrideStateIndex
 * is set, otherwise sourceIndex.
 */
using System;
using Rendania.Controller;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Effects {
  [Serializable]
  public class HookedStateTextArg : Serviceable {
    /// <summary>
    /// Numeric format string for plain floats; n1 gives one decimal with group separators, so
    /// 1234.56 shows as 1,234.6 under an English culture.
    /// </summary>
    public string floatFormat = "n1";
    /// <summary>
    /// Explicit numeric values keep serialized choices stable if the members are reordered.
    /// </summary>
    public enum HookedStateTextSource {
      None,
      ProgressFloat = 10,
      ProgressInt = 20,
      RemovalProgressFloat = 25,
      RemovalProgressInt = 26,
      RemovalProgressLeftFloat = 27,
      RemovalProgressLeftInt = 28,
      HookAmountFloat = 30,
      HookAmountInt = 40,
      TotalGainFloatFromInstant = 50,
      TotalGainIntFromInstant = 60,
      TotalGainFloatFromHooked = 70,
      TotalGainIntFromHooked = 80
    }

    public HookedStateTextSource source;
    public int sourceIndex;
    public int stateIndex;
    public bool overrideStateIndex;

    public bool asPercentage;
    public bool asTime;

    /// <summary>
    /// Example: TotalGainIntFromHooked with sourceIndex 1 and no override multiplies
    /// hookedEffects[1]'s int amount, say 5, by state hook 1's firedAmount, say 3, giving 15.
    /// RemovalProgressLeft sources clamp at 0, so a target of 10 with 12 reached shows 0. None
    /// throws.
    /// </summary>
    public string GetArg(HookedEffectModel effect, HookedEffectState state)
      => source switch {
        HookedStateTextSource.ProgressFloat
          or HookedStateTextSource.RemovalProgressFloat => FormatFloat(state.hooks[GetStateIndex()].currentFloatAmount),
        HookedStateTextSource.ProgressInt
          or HookedStateTextSource.RemovalProgressInt => FormatInt(state.hooks[GetStateIndex()].currentAmount),
        HookedStateTextSource.RemovalProgressLeftFloat => FormatFloat(
          Mathf.Max(0, effect.removalHooks[sourceIndex].GetFloatAmount()
                       - state.hooks[GetStateIndex()].currentFloatAmount)),
        HookedStateTextSource.RemovalProgressLeftInt => FormatInt(
          Mathf.Max(0, effect.removalHooks[sourceIndex].GetIntAmount()
                       - state.hooks[GetStateIndex()].currentAmount)),
        HookedStateTextSource.HookAmountFloat => FormatFloat(effect.hooks[sourceIndex].GetFloatAmount()),
        HookedStateTextSource.HookAmountInt => FormatInt(effect.hooks[sourceIndex].GetIntAmount()),
        HookedStateTextSource.TotalGainFloatFromInstant =>
          FormatFloat(effect.instantEffects[sourceIndex].GetFloatAmount() * state.hooks[GetStateIndex()].firedAmount),
        HookedStateTextSource.TotalGainIntFromInstant =>
          FormatInt(effect.instantEffects[sourceIndex].GetIntAmount() * state.hooks[GetStateIndex()].firedAmount),
        HookedStateTextSource.TotalGainFloatFromHooked =>
          FormatFloat(effect.hookedEffects[sourceIndex].GetFloatAmount() * state.hooks[GetStateIndex()].firedAmount),
        HookedStateTextSource.TotalGainIntFromHooked =>
          FormatInt(effect.hookedEffects[sourceIndex].GetIntAmount() * state.hooks[GetStateIndex()].firedAmount),
        _ => throw new NotImplementedException(source.ToString())
      };

    /// <summary>
    /// Only progress, hook-amount and gain sources are handled; removal sources and None throw.
    /// Hook amounts are indexed by the state index here, whereas GetArg uses sourceIndex.
    /// </summary>
    public string GetPreviewArg(HookedEffectModel effect, IHookedEffectsPreviewProvider provider)
      => source switch {
        HookedStateTextSource.ProgressFloat => FormatFloat(provider.GetInitProgressFloat(effect.hooks[GetStateIndex()])),
        HookedStateTextSource.ProgressInt => FormatInt(provider.GetInitProgress(effect.hooks[GetStateIndex()])),
        HookedStateTextSource.HookAmountFloat => FormatFloat(effect.hooks[GetStateIndex()].GetFloatAmount()),
        HookedStateTextSource.HookAmountInt => FormatInt(effect.hooks[GetStateIndex()].GetIntAmount()),
        HookedStateTextSource.TotalGainFloatFromInstant =>
          FormatFloat(effect.instantEffects[sourceIndex].GetFloatAmount() * provider.GetFiredAmountPreview(effect.hooks[GetStateIndex()])),
        HookedStateTextSource.TotalGainIntFromInstant =>
          FormatInt(effect.instantEffects[sourceIndex].GetIntAmount() * provider.GetFiredAmountPreview(effect.hooks[GetStateIndex()])),
        HookedStateTextSource.TotalGainFloatFromHooked =>
          FormatFloat(effect.hookedEffects[sourceIndex].GetFloatAmount() * provider.GetFiredAmountPreview(effect.hooks[GetStateIndex()])),
        HookedStateTextSource.TotalGainIntFromHooked =>
          FormatInt(effect.hookedEffects[sourceIndex].GetIntAmount() * provider.GetFiredAmountPreview(effect.hooks[GetStateIndex()])),
        _ => throw new NotImplementedException(source.ToString())
      };

    int GetStateIndex()
      => overrideStateIndex
        ? stateIndex
        : sourceIndex;

    /// <summary>
    /// Percentage takes priority over plain text; the int is passed unchanged, with a minus sign
    /// but no plus sign.
    /// </summary>
    string FormatInt(int value) {
      if ( asPercentage ) {
        return GetPercentage(value, false, true);
      }

      return value.ToString();
    }

    /// <summary>
    /// Checked in order: percentage after RoundToPerc with both signs, then time, then floatFormat.
    /// </summary>
    string FormatFloat(float value) {
      if ( asPercentage ) {
        return GetPercentage(value.RoundToPerc(), true, true);
      }

      if ( asTime ) {
        return GetTime(value);
      }

      return value.ToString(floatFormat);
    }

    /// <summary>
    /// True when the value reaches time or floatFormat formatting instead of percentage formatting.
    /// </summary>
    bool WillFormatFloat()
      => HasFloatSource()
         && !asPercentage;

    bool HasFloatSource()
      => source == HookedStateTextSource.HookAmountFloat
         || source == HookedStateTextSource.RemovalProgressLeftFloat
         || source == HookedStateTextSource.ProgressFloat
         || source == HookedStateTextSource.RemovalProgressFloat
         || source == HookedStateTextSource.TotalGainFloatFromHooked
         || source == HookedStateTextSource.TotalGainFloatFromInstant;

    /// <summary>
    /// Without a MainController instance, only a bare percent sign is returned and the value is
    /// dropped.
    /// </summary>
    public string GetPercentage(int value, bool showPlus, bool showMinus)
      => MainController.Instance == null
        ? "%"
        : TextsService.GetPercentage(value, showPlus, showMinus);

    /// <summary>
    /// RichTextService is used only while a MainController instance exists.
    /// </summary>
    public string GetTime(float value)
      => MainController.Instance == null
        ? value.ToString("mm\\:ss")
        : RichTextService.GetMinSecTimer(value);
  }
}
