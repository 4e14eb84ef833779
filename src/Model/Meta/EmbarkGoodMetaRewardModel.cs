/*
 * Meta reward for an embark good. Consuming it records only the reward's own name in the embark
 * goods reward list and rebuilds embark bonuses. Text and icon come from the referenced good.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Embark Good")]
public class EmbarkGoodMetaRewardModel : MetaRewardModel {

  public GoodRef good;

  public LocaText displayName;
  public LocaText description;

  public Vector2Int costRange = new Vector2Int(1, 3);

  public override string DisplayName => GetText(displayName.key, good.DisplayName, good.good.SimpleDescription);
  public override string Description => GetText(description.key, good.DisplayName, good.good.SimpleDescription);
  public override Sprite Icon => good.good?.icon;
  public override bool IsPerk => true;

  protected override void OnConsume() {
    // A name already listed returns early, so the rebuild runs only on the first grant.
    if (SO.MetaStateService.Content.embarkGoodsMetaRewards.Contains(Name)) { return; }

    SO.MetaStateService.Content.embarkGoodsMetaRewards.Add(Name);
    SO.MetaStateService.RebuildEmbarkBonuses();
  }

  public override string GetAmountText() { return null; }

}
}
