using Rendania.Model;
using UnityEngine;

namespace Rendania.Characters.Villagers
{
  [CreateAssetMenu(menuName = "Rendania/Villager Perk/No Production Chance")]
  public class VillagerNoProductionChancePerkModel : VillagerPerkModel
  {
    [Range(0, 1)]
    public float chance = .1f;
    public Sprite icon;

    protected override string FormatedDescription => TryFormat(description.Text, GetAmountText());

    protected override string GetDescriptionInfo => "{0} - chance";

    public override Sprite Icon => icon;

    protected override void OnApply(Villager villager)
    {
      // Additive with other no-production perks.
      villager.state.perks.chanceForNoProduction += chance;
    }

    protected override void OnRemove(Villager villager)
    {
      // Reverses OnApply by the same amount.
      villager.state.perks.chanceForNoProduction -= chance;
    }

    public override void OnUpdate(Villager villager, VillagerDynamicPerkState state) { }

    public override string GetAmountText()
    {
      return GetPercentage(chance);
    }
  }
}
