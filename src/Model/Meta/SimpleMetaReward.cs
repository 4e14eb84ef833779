/*
 * Base for rewards whose display is fixed data: icon and localized texts come from serialized
 * fields. Each one counts as a perk, and it shows no amount text.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
public abstract class SimpleMetaReward : MetaRewardModel, IPreviewableModel {

  public Sprite icon;
  public LocaText displayName;
  public LocaText description;

  public override string DisplayName => displayName.Text;
  public override string Description => description.Text;
  public override Sprite Icon => icon;
  public override bool IsPerk => true;

  public override string GetAmountText() { return null; }

}
}
