/*
 * Hook counting villager deaths, default 1; it has no FormatedDescription override, so Description
 * is the raw description text either way.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects {
  public class VillagerDeathHook : HookLogic {
    [Range(1, 50)]
    public int amount = 1;

    public override HookLogicType Type => HookLogicType.VillagerDeath;

    public override bool HasImpactOn(BuildingModel building)
      => false;

    public override bool CanBeDrawn() => true;

    public override string GetAmountText() => amount.ToString();

    public override int GetIntAmount() => amount;
  }
}
