/*
 * A perk asset that adds amount to the villager's perk speed factor when applied and subtracts the
 * same amount on removal. The factor returns to its earlier value only if each apply is matched by
 * one removal.
 */
using UnityEngine;

namespace Rendania.Characters.Villagers {
  [CreateAssetMenu( menuName = "Rendania/Villager Perk/Speed" )]
  public class VillagerSpeedPerkModel : VillagerPerkModel {
    public Sprite icon;
    public float amount = .1f;

    protected override string FormatedDescription => TryFormat( description.Text, GetAmountText() );
    protected override string GetDescriptionInfo => "{0} - amount";

    public override Sprite Icon => icon;

    protected override void OnApply( Villager villager ) {
      // The change is additive: two speed perks of 0.1 each raise the factor by 0.2.
      villager.state.perks.speedFactor += amount;
    }

    protected override void OnRemove( Villager villager ) {
      villager.state.perks.speedFactor -= amount;
    }

    public override void OnUpdate( Villager villager, VillagerDynamicPerkState state ) { }

    public override string GetAmountText() {
      return GetPercentage( amount, true, true );
    }
  }
}
