/*
 * Perk reward that turns on rerolling of reputation rewards. It carries its own icon and localized
 * texts rather than deriving from SimpleMetaReward, and it shows no amount text.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Reputation Rewards Reroll")]
public class ReputationRewardsRerollMetaRewardModel : MetaRewardModel, IPreviewableModel {

  public Sprite icon;
  public LocaText displayName;
  public LocaText description;

  public override string DisplayName => displayName.Text;
  public override string Description => description.Text;
  public override Sprite Icon => icon;
  public override bool IsPerk => true;

  protected override void OnConsume() {
    SO.MetaStateService.Perks.reputationRewardsRerollEnabled = true;
  }

  public override string GetAmountText() { return null; }

}
}
