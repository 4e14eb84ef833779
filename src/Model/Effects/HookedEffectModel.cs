/*
 * Effect that, on apply, grants its instant effects at once and queues a HookedEffectState in the
 * shared hooked-effects state. A second state flagged as a removal hook is queued when removal
 * hooks are enabled and fireAndRemove is off. OnHookFired and OnHookReverted grant or take back
 * the hooked effects for a context. Removal takes back the instant effects and queues the model
 * name with the context id. Descriptions, amount text and tooltip footnotes are built from
 * HookedTextArg and HookedStateTextArg arrays, and the state previews read per-hook progress from
 * a given HookedEffectState.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model.Effects.Hooked;
using Rendania.Services;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Model.Effects {
  [CreateAssetMenu(menuName = "Rendania/Effects/Hooked Effect", order = -1)]
  public class HookedEffectModel : EffectModel, IValidable {
    protected const string CategoryRemoval = "Removal";

    public override bool IsPerk => true;

    /// <summary>
    /// Entry i becomes argument i for the description key, so the order of the entries must match
    /// the placeholders.
    /// </summary>
    [SerializeField]
    HookedTextArg[] dynamicDescriptionArgs;

    [Header("Retroactive Preview")]
    [SerializeField]
    bool hasRetroactivePreview;
    public LocaText retroactivePreviewText;
    [SerializeField]
    HookedStateTextArg[] retroactivePreviewArgs;

    [Header("Dynamic State Preview")]
    public bool hasDynamicStatePreview;
    public LocaText dynamicPreviewText;
    [SerializeField]
    HookedStateTextArg[] statePreviewArgs;

    [Space]
    public HookLogic[] hooks;

    [Space]
    public EffectModel[] hookedEffects;

    [Space]
    public EffectModel[] instantEffects;

    [Tooltip("Should all hooked effects be cleared once this effect is removed?")]
    public bool clearEffectsOnRemove;

    [Tooltip("Should this effect be applied once with initial value and imieditly reverted?")]
    public bool fireAndRemove;

    [Header("Amount")]
    public bool hasNestedAmount;
    public string amountText;
    public HookedTextArg nestedAmount;

    protected override string FormatedDescription => TryFormatDescription();
    protected override string GetDescriptionInfo => $"{dynamicDescriptionArgs.Length} parameters will be taken from Dynamic Description Args";

    [Header("Perks Display")]
    public bool showHookedRewardsAsPerks;
    public bool showInstantRewardsAsPerks;

    /// <summary>
    /// A null hooks array counts as empty; with hookedEffects null, both checks below are false,
    /// because a null-conditional length compares false.
    /// </summary>
    bool AreHooksEmpty => hooks == null || hooks.Length == 0;
    bool HookedEffectsWontFire => AreHooksEmpty
                                  && hookedEffects?.Length > 0;
    bool AreHooksUseless => AreHooksEmpty
                            && hookedEffects?.Length == 0
                            && instantEffects?.Length > 0;

    public bool hasRemovalHooks;

    [AllowedNull]
    public HookLogic[] removalHooks;

    /// <summary>
    /// Flags settings where removal states are never queued, because CreateRemovalHookState returns
    /// early when fireAndRemove is set.
    /// </summary>
    bool AreRemovalHooksUseless => hasRemovalHooks && fireAndRemove;

    [Header("Removal Dynamic State Preview")]
    public bool hasRemovalDynamicStatePreview;
    public LocaText removalDynamicPreviewText;
    [SerializeField]
    HookedStateTextArg[] removalStatePreviewArgs;

    /// <summary>
    /// Uses only the description key, with arguments built from dynamicDescriptionArgs;
    /// description.Text is not used.
    /// </summary>
    string TryFormatDescription() {
      string key = description.key;
      string[] args = CreateDynamicArgs();

      return GetText(key, args);
    }

    string[] CreateDynamicArgs()
      => System.Array.ConvertAll(dynamicDescriptionArgs, d => d.GetArg(this));

    /// <summary>
    /// Instant effects go first; with fireAndRemove, Remove runs next, before any state is queued,
    /// and the normal hook state is still queued afterwards.
    /// </summary>
    protected override void OnApply(EffectContextType contextType, int contextId) {
      ApplyInstantEffects();
      CheckForFireAndRemove(contextType, contextId);
      CreateHookState(contextType, contextId);
      CreateRemovalHookState(contextType, contextId);
    }

    void CheckForFireAndRemove(EffectContextType contextType, int contextId) {
      if ( !fireAndRemove ) {
        return;
      }

      Remove(contextType, contextId);
    }

    void CreateHookState(EffectContextType contextType, int contextId) {
      SO.StateService.HookedEffects.toAdd
        .Add(CreateState(contextType, contextId, false));
    }

    /// <summary>
    /// Adds a second state for the same context, with isRemovalHook set.
    /// </summary>
    void CreateRemovalHookState(EffectContextType contextType, int contextId) {
      if ( !hasRemovalHooks || fireAndRemove ) {
        return;
      }

      SO.StateService.HookedEffects.toAdd
        .Add(CreateState(contextType, contextId, true));
    }

    /// <summary>
    /// Instant effects get context None and id 0 rather than the caller's context;
    /// showInstantRewardsAsPerks chooses Apply over ConsumeAsNonPerk.
    /// </summary>
    void ApplyInstantEffects() {
      foreach ( EffectModel effect in instantEffects ) {
        if ( showInstantRewardsAsPerks ) {
          effect.Apply(EffectContextType.None, 0);
        } else {
          effect.ConsumeAsNonPerk(EffectContextType.None, 0);
        }
      }
    }

    /// <summary>
    /// The model is stored by Name, and hooks is left null here.
    /// </summary>
    HookedEffectState CreateState(EffectContextType contextType, int contextId, bool isRemoval)
      => new() {
        isRemovalHook = isRemoval,
        model = Name,
        contextType = contextType,
        contextId = contextId
      };

    /// <summary>
    /// Instant effects are removed with the caller's context; the queued removal key holds the name
    /// and the id but not the context type.
    /// </summary>
    protected override void OnRemove(EffectContextType contextType, int contextId) {
      foreach ( EffectModel effect in instantEffects ) {
        effect.Remove(contextType, contextId);
      }

      SO.StateService.HookedEffects.toRemove
        .Add(new(Name, contextId));
    }

    /// <summary>
    /// Each hooked effect is granted for the given context; showHookedRewardsAsPerks chooses Apply
    /// over ConsumeAsNonPerk.
    /// </summary>
    public void OnHookFired(EffectContextType contextType, int contextId) {
      foreach ( EffectModel effect in hookedEffects ) {
        if ( showHookedRewardsAsPerks ) {
          effect.Apply(contextType, contextId);
        } else {
          effect.ConsumeAsNonPerk(contextType, contextId);
        }
      }
    }

    /// <summary>
    /// Removes every hooked effect for the context, whichever way it was granted.
    /// </summary>
    public void OnHookReverted(EffectContextType contextType, int contextId) {
      foreach ( EffectModel effect in hookedEffects ) {
        effect.Remove(contextType, contextId);
      }
    }

    /// <summary>
    /// Returns the fixed amountText unless hasNestedAmount is set, in which case nestedAmount is
    /// evaluated against this model.
    /// </summary>
    public override string GetAmountText() {
      if ( !hasNestedAmount ) {
        return amountText;
      }

      return nestedAmount.GetArg(this);
    }

    protected override Sprite GetDefaultIcon() => overrideIcon;

    protected override Color GetTypeColor() => GetDefaultColor();

    /// <summary>
    /// True if any instant effect, hooked effect or hook affects the building; a model that lists
    /// itself would make this call recurse without end, which is what the assertions guard against.
    /// </summary>
    public override bool HasImpactOn(BuildingModel building) {
      if ( DebugModes.Assertions ) {
        Assert.IsFalse(instantEffects.Any(r => r == this), $"{this} has itself in instant effects!");
        Assert.IsFalse(hookedEffects.Any(r => r == this), $"{this} has itself in hooked effects!");
      }

      return instantEffects.Any(r => r.HasImpactOn(building))
             || hookedEffects.Any(r => r.HasImpactOn(building))
             || hooks.Any(r => r.HasImpactOn(building));
    }

    /// <summary>
    /// Requires the base check to pass and every instant effect and every hook to be drawable;
    /// hooked effects are not consulted.
    /// </summary>
    public override bool CanBeDrawn() {
      if ( !base.CanBeDrawn() ) {
        return false;
      }

      foreach ( EffectModel effect in instantEffects ) {
        if ( !effect.CanBeDrawn() ) {
          return false;
        }
      }

      foreach ( HookLogic hook in hooks ) {
        if ( !hook.CanBeDrawn() ) {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Fills the preview text from statePreviewArgs, reading hook progress from the given state.
    /// </summary>
    public string GetDynamicStatePreview(HookedEffectState state) {
      string key = dynamicPreviewText.key;
      string[] args = CreateStatePreviewDynamicArgs(statePreviewArgs, state);

      return GetText(key, args);
    }

    /// <summary>
    /// Same as above, but with the removal preview key and args.
    /// </summary>
    public string GetRemovalDynamicStatePreview(HookedEffectState state) {
      string key = removalDynamicPreviewText.key;
      string[] args = CreateStatePreviewDynamicArgs(removalStatePreviewArgs, state);

      return GetText(key, args);
    }

    string[] CreateStatePreviewDynamicArgs(HookedStateTextArg[] args, HookedEffectState state)
      => System.Array.ConvertAll(args, d => d.GetArg(this, state));

    /// <summary>
    /// The index check only runs with DebugModes.Assertions on; otherwise an invalid index throws
    /// from the array access.
    /// </summary>
    public override string GetDescriptionArgument(int index) {
      if ( DebugModes.Assertions ) {
        Assert.IsTrue(dynamicDescriptionArgs.HasIndex(index), $"{this} has no dynamic description argument on index {index}!");
      }

      return dynamicDescriptionArgs[index].GetArg(this);
    }

    /// <summary>
    /// Returns null outside an active game or without a retroactive preview; any failure while
    /// building the args is logged and yields an empty string.
    /// </summary>
    public override string GetTooltipFootnote() {
      if ( !IsGameActive || !hasRetroactivePreview ) {
        return null;
      }

      try {
        string key = retroactivePreviewText.key;
        string[] args = CreateRetrospectivePreviewDynamicArgs();

        return GetText(key, args);
      } catch (System.Exception e) {
        Log.Error( $"Can't create retrospective preview for {Name}!");
        Log.Exception(e);

        return string.Empty;
      }
    }

    /// <summary>
    /// The args are read from the preview provider held by the game blackboard instead of from a
    /// live state.
    /// </summary>
    string[] CreateRetrospectivePreviewDynamicArgs()
      => System.Array.ConvertAll(retroactivePreviewArgs, d => d.GetPreviewArg(this, SO.GameBlackboardService.HookedEffectsPreviewProvider.Value));

    /// <summary>
    /// Example: with two hooks, an arg with source HookAmountInt, sourceIndex 2 and no override has
    /// effective index 2, which is out of bounds, so one problem is added.
    /// </summary>
    List<string> IValidable.GetProblems() {
      List<string> problems = new();

      if ( hasRetroactivePreview ) {
        for ( int i = 0; i < retroactivePreviewArgs.Length; i++ ) {
          if ( IsHookedSource(retroactivePreviewArgs[i].source)
               && !hooks.HasIndex(GetEffectiveIndex(retroactivePreviewArgs[i])) ) {
            problems.Add($"Source index state out of bounds! You probbably need to use: {nameof(HookedStateTextArg.overrideStateIndex)}");
          }
        }
      }

      return problems;
    }

    /// <summary>
    /// Same choice as HookedStateTextArg's state index: stateIndex when overridden, otherwise
    /// sourceIndex.
    /// </summary>
    int GetEffectiveIndex(HookedStateTextArg arg)
      => arg.overrideStateIndex
        ? arg.stateIndex
        : arg.sourceIndex;

    /// <summary>
    /// The progress sources and the instant-gain sources are not in this set.
    /// </summary>
    bool IsHookedSource(HookedStateTextArg.HookedStateTextSource source)
      => source == HookedStateTextArg.HookedStateTextSource.HookAmountFloat
         || source == HookedStateTextArg.HookedStateTextSource.HookAmountInt
         || source == HookedStateTextArg.HookedStateTextSource.TotalGainFloatFromHooked
         || source == HookedStateTextArg.HookedStateTextSource.TotalGainIntFromHooked;
  }
}
