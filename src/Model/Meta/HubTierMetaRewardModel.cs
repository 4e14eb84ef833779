/*
 * Reward that unlocks hub tiers one at a time by raising the unlocked hub count by one.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Hub Tier")]
public class HubTierMetaRewardModel : MetaRewardModel {

  public Sprite icon;
  public LocaText displayName;
  public LocaText description;
  public HubTier tier;

  public override string DisplayName => displayName.Text;
  public override string Description => description.Text;
  public override Sprite Icon => icon;
  public override bool IsPerk => true;

  public override string GetAmountText() { return null; }

  protected override void OnConsume() {
    SO.MetaStateService.Perks.unlockedHubs++;
  }

  /// <summary>
  /// Drawable only when the count equals this tier's index. With 2 unlocked, the tier with index 2
  /// qualifies, and consuming it raises the count to 3.
  /// </summary>
  public override bool CanBeDrawn() {
    return SO.MetaStateService.Perks.unlockedHubs == tier.index;
  }

}
}
