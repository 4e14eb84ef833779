/*
 * Reward that unlocks ironman through the profiles service. Its description shows the real text
 * only once ironman is enabled, and the unknown text before that.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Ironman Activation")]
public class IronmanActivationMetaRewardModel : SimpleMetaReward, IPreviewableModel {

  public LocaText lockedDescription;

  public override string Description => SO.ProfilesService.IsIronmanEnabled() ? description.Text : GetText(Texts.Unkwnon);

  protected override void OnConsume() {
    SO.Services.ProfilesService.UnlockIronman();
  }

}
}
