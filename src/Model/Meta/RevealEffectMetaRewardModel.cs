/*
 * Enables the reveal effect for one race. The description fills the localized key with the race's
 * plural name and its reveal effect's description.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Reveal Effect")]
public class RevealEffectMetaRewardModel : SimpleMetaReward, IPreviewableModel {

  [SerializeField] RaceModel race;

  public override string Description => GetText(description.key, race.pluralName, race.revealEffect.Description);

  protected override void OnConsume() {
    SO.MetaStateService.Perks.racesWithRevealEffect.Add(race.Name);
  }

}
}
