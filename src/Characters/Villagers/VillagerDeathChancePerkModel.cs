/*
 * One-shot perk: Apply rolls chance once and, on success, calls Die with type and the reason key;
 * it keeps no state, so Remove and OnUpdate do nothing, and IsPerk reports false.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Characters.Villagers
{
  [CreateAssetMenu(menuName = "Rendania/Villager Perk/Death Chance")]
  public class VillagerDeathChancePerkModel : VillagerPerkModel, IPreviewableModel
  {
    public VillagerLossType type = VillagerLossType.Death;
    public LocaText reason;
    [Range(0, 1)]
    public float chance = .5f;
    public Sprite icon;

    protected override string FormatedDescription => GetFormatedDescription();

    protected override string GetDescriptionInfo => "{0} chance in %";
    protected override bool DescriptionVisable => true;

    public override bool IsPerk => false;

    public override Sprite Icon => icon;

    protected override void OnApply(Villager villager)
    {
      // Each Apply call rolls again, so applying the same asset twice gives two separate chances
      // to die.
      if (RNG.Roll(chance))
        villager.Die(type, reason.key);
    }

    /// <summary>
    /// Apply changed nothing that can be undone, so there is nothing to reverse here.
    /// </summary>
    protected override void OnRemove(Villager villager) { }

    public override void OnUpdate(Villager villager, VillagerDynamicPerkState state) { }

    string GetFormatedDescription()
    {
      return GetText(description.key, GetAmountText());
    }

    public override string GetAmountText()
    {
      return GetPercentage(chance);
    }
  }
}
