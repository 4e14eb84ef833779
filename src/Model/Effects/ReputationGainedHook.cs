/*
 * Hook with a float reputation amount, a change source and an anySource flag that defaults to
 * true. It stays drawable unless its source is Resolve and EffectsService reports that reputation
 * from resolve is blocked.
 */
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Effects {
  public class ReputationGainedHook : HookLogic {
    /// <summary>
    /// Inspector bounds only; the field default is 1.
    /// </summary>
    [Range(0.1f, 10)]
    public float amount = 1;
    public ReputationChangeSource source;
    public bool anySource = true;

    public override HookLogicType Type => HookLogicType.ReputationGained;

    protected override string FormatedDescription => TryFormat(description.Text, amount);
    protected override string GetDescriptionInfo => "{0} - amount";

    public override bool HasImpactOn(BuildingModel building) => false;

    public override bool CanBeDrawn()
      => source != ReputationChangeSource.Resolve
         || !EffectsService.IsReputationFromResolveBlocked();

    public override string GetAmountText() => amount.ToString();

    public override float GetFloatAmount() => amount;
  }
}
