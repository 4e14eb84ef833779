/*
 * Reward that unlocks a race in the persistent content list. Text and icon come from the race
 * model.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Race")]
public class RaceMetaRewardModel : MetaRewardModel {

  public RaceModel race;
  public Sprite previewIcon;

  public override string DisplayName => race.displayName.Text;
  public override string Description => race.description.Text;
  public override Sprite Icon => race?.icon;
  public override bool IsPerk => true;

  protected override void OnConsume() {
    // The check prevents a duplicate name, but embark bonuses are rebuilt on every consumption.
    if (!SO.MetaStateService.Content.races.Contains(race.Name)) {
      SO.MetaStateService.Content.races.Add(race.Name);
    }

    SO.MetaStateService.RebuildEmbarkBonuses();
  }

  public override string GetAmountText() { return null; }

}
}
