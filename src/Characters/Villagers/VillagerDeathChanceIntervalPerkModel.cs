/*
 * Dynamic perk that can end a villager's stay over time. Apply registers a dynamic state entry
 * stamped with the current game time, and each OnUpdate call with that entry rolls chance once
 * every interval seconds; a successful roll calls Die with type and the reason key. Remove drops
 * the entry, which stops further rolls.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Characters.Villagers
{
  [CreateAssetMenu(menuName = "Rendania/Villager Perk/Death Chance Interval")]
  public class VillagerDeathChanceIntervalPerkModel : VillagerPerkModel, IPreviewableModel
  {
    public VillagerLossType type = VillagerLossType.Death;
    public LocaText reason;
    public float interval = 60;
    [Range(0, 1)]
    public float chance = .5f;
    public Sprite icon;

    protected override string FormatedDescription => GetFormatedDescription();

    protected override string GetDescriptionInfo => "{0} - interval in sec, {1} chance in %";

    protected override bool DescriptionVisable => true;

    public override bool IsPerk => true;

    public override Sprite Icon => icon;

    protected override void OnApply(Villager villager)
    {
      AddToDynamicPerks(villager);
    }

    protected override void OnRemove(Villager villager)
    {
      RemoveFromDynamicPerks(villager);
    }

    public override void OnUpdate(Villager villager, VillagerDynamicPerkState state)
    {
      // lastUpdate starts at the apply time, so with interval 60 the first roll comes no earlier
      // than 60 s after apply; interval 0 rolls on every call.
      if (GameTime < state.lastUpdate + interval)
        return;

      // The timestamp is moved before the roll, so a failed roll waits another full interval.
      state.lastUpdate = GameTime;

      if (RNG.Roll(chance))
        villager.Die(type, reason.key);
    }

    string GetFormatedDescription()
    {
      // The interval is rounded for display, e.g. 59.6 is shown as 60.
      return GetText(description.key, Mathf.RoundToInt(interval), GetAmountText());
    }

    public override string GetAmountText()
    {
      return GetPercentage(chance);
    }
  }
}
