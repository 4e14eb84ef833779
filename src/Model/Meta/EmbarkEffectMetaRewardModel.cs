/*
 * Meta reward that adds an effect to the persistent embark effects and records the reward's own
 * name, so the grant happens once per reward asset, then rebuilds embark bonuses.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Embark Effect")]
public class EmbarkEffectMetaRewardModel : MetaRewardModel {

  public EffectModel effect;

  public LocaText displayName;
  public LocaText description;

  public Vector2Int costRange = new Vector2Int(1, 3);

  public override string DisplayName => GetText(displayName.key, effect.DisplayName, effect.Description);
  public override string Description => GetText(description.key, effect.DisplayName, effect.Description);
  public override Sprite Icon => effect?.GetIcon();
  public override bool IsPerk => true;

  protected override void OnConsume() {
    // An effect missing from settings is logged and not granted.
    if (!SO.Settings.ContainsEffect(effect.Name)) {
      Log.Error(effect.Name + " is inactive but set as a reward!");
      return;
    }

    // Repeat calls, including Restore for a reward already recorded, return here without
    // rebuilding embark bonuses.
    if (SO.MetaStateService.Content.embarkEffectsMetaRewards.Contains(Name)) { return; }

    SO.MetaStateService.Content.embarkEffectsMetaRewards.Add(Name);
    SO.MetaStateService.Content.embarkEffects.Add(effect.Name);
    SO.MetaStateService.RebuildEmbarkBonuses();
  }

  public override string GetAmountText() { return null; }

}
}
