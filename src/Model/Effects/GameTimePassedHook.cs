/*
 * Hook configured with a duration in seconds, which serves as its description argument, amount
 * text and float amount; it never reports impact on a building.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects {
  public class GameTimePassedHook : HookLogic {
    /// <summary>
    /// Bounds the inspector slider only; values assigned in code are not clamped.
    /// </summary>
    [Range(0.1f, 6000)]
    public float seconds;

    public override HookLogicType Type => HookLogicType.GameTimePassed;

    protected override string FormatedDescription => TryFormat(description.Text, seconds);
    protected override string GetDescriptionInfo => "{0} - seconds";

    public override bool HasImpactOn(BuildingModel building) => false;

    public override bool CanBeDrawn() => true;

    public override string GetAmountText() => seconds.ToString();

    public override float GetFloatAmount() => seconds;
  }
}
