/*
 * A perk asset that gives a villager a resolve effect while applied and takes it away on removal.
 * Its icon and description come from the effect, and the resolve amount is shown with a sign.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Characters.Villagers {
  [CreateAssetMenu( menuName = "Rendania/Villager Perk/Resolve" )]
  public class VillagerResolveEffectPerkModel : VillagerPerkModel, Model.IPreviewableModel {
    public ResolveEffectModel effect;

    protected override string FormatedDescription => GetFormatedDescription();
    protected override string GetDescriptionInfo => "{0} - amount";

    /// <summary>
    /// The generic description is shown only when formatDescription is off.
    /// </summary>
    protected override bool DescriptionVisable => !formatDescription;

    public override Sprite Icon => effect?.icon;

    protected override void OnApply( Villager villager ) {
      villager.AddEffect( effect );
    }

    protected override void OnRemove( Villager villager ) {
      villager.RemoveEffect( effect );
    }

    /// <summary>
    /// There is no per-update work; the effect stays until OnRemove.
    /// </summary>
    public override void OnUpdate( Villager villager, VillagerDynamicPerkState state ) { }

    private string GetFormatedDescription() {
      return effect.description.Text + " " + GetDetailDescription();
    }

    private string GetDetailDescription() {
      // The format writes 3 as +3 and -2 with the hyphen in the format string. Zero prints as an
      // empty string because the third section is empty.
      return GetText( "Reward_Generic_GlobalResolveEffect_Description", effect.resolve.ToString( "+0;‑0;" ) );
    }

    public override string GetAmountText() {
      return effect.resolve.ToString( "+0;‑0;" );
    }
  }
}
