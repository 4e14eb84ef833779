/*
 * Hook configured with a glade count and a danger-level filter; the count fills description
 * argument {0}, the amount text and the int amount, and no building impact is reported.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects {
  public class GladeDiscoveredHook : HookLogic {
    /// <summary>
    /// Inspector range only.
    /// </summary>
    [Range(1, 10)]
    public int amount;

    public bool onlyMinLevel;
    public DangerLevel minDangerLevel;

    public override HookLogicType Type => HookLogicType.GladeDiscovered;

    protected override string FormatedDescription => TryFormat(description.Text, amount);
    protected override string GetDescriptionInfo => "{0} - amount";

    public override bool HasImpactOn(BuildingModel building) => false;

    public override bool CanBeDrawn() => true;

    public override string GetAmountText() => amount.ToString();

    public override int GetIntAmount() => amount;
  }
}
