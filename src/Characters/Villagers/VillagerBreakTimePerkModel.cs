/*
 * Perk asset that adds amount to a villager's bonusBreakTimeRate on apply and subtracts it on
 * remove; the description shows amount as a percentage.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Characters.Villagers
{
  [CreateAssetMenu(menuName = "Rendania/Villager Perk/Break Time")]
  public class VillagerBreakTimePerkModel : VillagerPerkModel
  {
    public float amount = .1f;
    public Sprite icon;

    protected override string FormatedDescription => TryFormat(description.Text, GetAmountText());

    protected override string GetDescriptionInfo => "{0} - amount";

    public override Sprite Icon => icon;

    protected override void OnApply(Villager villager)
    {
      // bonusBreakTimeRate starts at 1, so one perk at the default .1 makes it 1.1; removal only
      // undoes this perk's own amount.
      villager.state.perks.bonusBreakTimeRate += amount;
    }

    protected override void OnRemove(Villager villager)
    {
      villager.state.perks.bonusBreakTimeRate -= amount;
    }

    public override void OnUpdate(Villager villager, VillagerDynamicPerkState state) { }

    public override string GetAmountText()
    {
      return GetPercentage(amount);
    }
  }
}
