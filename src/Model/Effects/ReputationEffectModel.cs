/*
 * Reward that adds a fixed number of reputation points through the reputation service, tagged with
 * the chosen source and this effect's Name.
 */
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Effects
{
  /// <summary>
  /// Reward of reputation points, counted under their source (an order's or a relic's reward).
  /// </summary>
  [CreateAssetMenu(menuName = "Rendania/Effects/Reputation")]
  public class ReputationEffectModel : EffectModel
  {
    /// <summary>
    /// A float, so fractional points can be granted; the amount text shows it with default float
    /// formatting.
    /// </summary>
    public float amount = 1;
    public ReputationChangeSource source = ReputationChangeSource.Order;

    public override bool IsPerk => false;
    public override bool IsPositive => true;

    protected override void OnApply(EffectContextType contextType, int contextId)
      => ReputationService.AddReputationPoints(amount, source, Name);

    public override string GetAmountText() => amount.ToString();
    public override float GetFloatAmount() => amount;
    protected override Sprite GetDefaultIcon() => overrideIcon;
    /// <summary>
    /// The type color is derived from the amount through GetAmountColor.
    /// </summary>
    protected override Color GetTypeColor() => GetAmountColor(amount);
    public override bool HasImpactOn(BuildingModel building) => false;
  }
}
