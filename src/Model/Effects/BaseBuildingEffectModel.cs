/*
 * Base for effects tied to one BuildingModel; it adds building-based gates to IsUnlocked and Fits
 * on top of the base checks.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
  public abstract class BaseBuildingEffectModel : EffectModel
  {
    [SerializeField]
    private bool HasToBeUnlocked = true;

    public BuildingModel building;

    [SerializeField]
    private bool HasToBePicked;
    [SerializeField]
    private bool CantToBePicked;

    public override bool IsUnlocked()
    {
      if (!base.IsUnlocked())
        return false;

      if (HasToBeUnlocked && !MetaStateService.Content.buildings.Contains(building.Name))
        return false;

      // CantToBePicked and HasToBePicked only matter during an active game; if both are set, one
      // of the two checks always fails there.
      if (CantToBePicked && IsGameActive && GameContentService.IsUnlocked(building))
        return false;

      if (HasToBePicked && IsGameActive && !GameContentService.IsUnlocked(building))
        return false;

      return true;
    }

    protected override bool Fits() => base.Fits() && FitnessService.Fits(building);
  }
}
