/*
 * Perk asset that shifts how often a villager feels its needs: OnApply adds amount to
 * needsIntervalRate and OnRemove subtracts the same amount, so one apply and one remove leave the
 * rate where it was.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Characters.Villagers
{
  [CreateAssetMenu(menuName = "Rendania/Villager Perk/Need Interval Rate")]
  public class NeedIntervalRatePerkModel : VillagerPerkModel
  {
    public float amount = .1f;
    public Sprite icon;

    protected override string FormatedDescription => TryFormat(description.Text, GetAmountText());

    protected override string GetDescriptionInfo => "{0} - amount";

    public override Sprite Icon => icon;

    protected override void OnApply(Villager villager)
    {
      // The rate starts at 1 and the needs brain clamps it to .1–10 before multiplying the race
      // interval, so one perk at .1 makes 1.1 and a 100 s interval becomes 110 s.
      villager.state.perks.needsIntervalRate += amount;
    }

    protected override void OnRemove(Villager villager)
    {
      villager.state.perks.needsIntervalRate -= amount;
    }

    public override void OnUpdate(Villager villager, VillagerDynamicPerkState state) { }

    public override string GetAmountText()
    {
      return GetPercentage(amount);
    }
  }
}
