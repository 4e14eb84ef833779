/*
 * Reward that grants experience by queuing its amount in expToGrant instead of the generic reward
 * list. Consuming it directly only logs an error.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Exp")]
public class ExpMetaRewardModel : MetaRewardModel {

  public int amount;
  public Sprite icon;

  public LocaText displayName;
  public LocaText description;

  public override string DisplayName => displayName.Text;
  public override string Description => GetText(description.key, amount);
  public override Sprite Icon => icon;
  public override bool IsPerk => false;

  /// <summary>
  /// This overrides the base queueing, so the reward's name never enters rewardsToGrant. Two
  /// markings of 50 queue 100.
  /// </summary>
  public override void MarkForConsumption() {
    SO.MetaStateService.Rewards.expToGrant += amount;
  }

  protected override void OnConsume() {
    LogError("Granting exp in this way is not supported. It has to be properly displayed!");
  }

  public override string GetAmountText() {
    return amount.ToString();
  }

}
}
