/*
 * Enables upgrades for a set of houses by adding each house name to housesWithUpgrades on
 * consumption.
 */
using System.Linq;
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/House Upgrade Unlock")]
public class HouseUpgradesUnlockMetaRewardModel : SimpleMetaReward, IPreviewableModel {

  [SerializeField] HouseModel[] houses;

  protected override void OnConsume() {
    foreach (var h in houses) {
      SO.MetaStateService.Perks.housesWithUpgrades.Add(h.Name);
    }
  }

  /// <summary>
  /// Drawable only if at least one listed house is already essential. An empty array yields false.
  /// </summary>
  public override bool CanBeDrawn() {
    return houses.Any(h => SO.MetaStateService.Content.essentialBuildings.Contains(h.Name));
  }

}
}
