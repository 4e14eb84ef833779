using Rendania.Buildings;
using Rendania.Controller.Generator;
using UnityEngine;

namespace Rendania.Model.Effects
{
  /// <summary>
  /// Adds a glade level to the map generation; it takes effect when the map is generated.
  /// </summary>
  [CreateAssetMenu(menuName = "Rendania/Effects/Extra Glade")]
  public class ExtraGladeEffectModel : EffectModel
  {
    public override bool IsPerk => true;

    public GladeLevel glade;

    protected override void OnApply(EffectContextType contextType, int contextId)
      => EffectsService.GrantExtraGlade(Name);

    public override string GetAmountText() => null;
    protected override Sprite GetDefaultIcon() => overrideIcon;
    protected override Color GetTypeColor() => GetDefaultColor();
    public override bool HasImpactOn(BuildingModel building) => false;
  }
}
