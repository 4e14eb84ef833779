/*
 * Perk asset that raises a villager's chance for extra consumption by chance on apply and lowers
 * it by the same value on remove; the description shows it as a percentage.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Characters.Villagers
{
  [CreateAssetMenu(menuName = "Rendania/Villager Perk/Chance For Extra Consumption")]
  public class VillagerChanceForExtraConsumptionPerkModel : VillagerPerkModel
  {
    /// <summary>
    /// Range limits only the inspector value; several applied perks add up, so the stored total can
    /// exceed 1, e.g. three at .4 give 1.2.
    /// </summary>
    [Range(0, 1)]
    public float chance = .1f;
    public Sprite icon;

    protected override string FormatedDescription => TryFormat(description.Text, GetAmountText());

    protected override string GetDescriptionInfo => "{0} - chance";

    public override Sprite Icon => icon;

    protected override void OnApply(Villager villager)
    {
      villager.state.perks.chanceForExtraConsumption += chance;
    }

    protected override void OnRemove(Villager villager)
    {
      villager.state.perks.chanceForExtraConsumption -= chance;
    }

    public override void OnUpdate(Villager villager, VillagerDynamicPerkState state) { }

    public override string GetAmountText()
    {
      return GetPercentage(chance);
    }
  }
}
