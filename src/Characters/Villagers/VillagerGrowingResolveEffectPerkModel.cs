/*
 * Dynamic perk that keeps re-adding one resolve effect to a villager. Apply registers a timing
 * entry and, if addEffectOnStart is set, adds the effect at once. OnUpdate adds it again each time
 * interval seconds of game time have passed since the last add. Remove drops the entry and, if
 * removeEffectOnEnd is set, takes the effect off.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Characters.Villagers
{
  [CreateAssetMenu(menuName = "Rendania/Villager Perk/Growing Resolve")]
  public class VillagerGrowingResolveEffectPerkModel : VillagerPerkModel, IPreviewableModel
  {
    public ResolveEffectModel effect;
    /// <summary>
    /// Has no initializer, so it is 0 unless set, and then every OnUpdate call adds the effect.
    /// </summary>
    public float interval;
    public bool addEffectOnStart;
    public bool removeEffectOnEnd = true;

    protected override string FormatedDescription => GetFormatedDescription();

    protected override string GetDescriptionInfo => "{0} - amount, {1} - interval in sec";

    /// <summary>
    /// The description counts as visible only when formatting is switched off.
    /// </summary>
    protected override bool DescriptionVisable => !formatDescription;

    /// <summary>
    /// The null-conditional lets an asset without an effect return no icon instead of throwing.
    /// </summary>
    public override Sprite Icon => effect?.icon;

    protected override void OnApply(Villager villager)
    {
      AddToDynamicPerks(villager);

      if (addEffectOnStart)
        villager.AddEffect(effect);
    }

    protected override void OnRemove(Villager villager)
    {
      RemoveFromDynamicPerks(villager);

      if (removeEffectOnEnd)
        villager.RemoveEffect(effect);
    }

    public override void OnUpdate(Villager villager, VillagerDynamicPerkState state)
    {
      if (GameTime < state.lastUpdate + interval)
        return;

      // Restamping before adding keeps the spacing at a full interval between adds.
      state.lastUpdate = GameTime;
      villager.AddEffect(effect);
    }

    string GetFormatedDescription()
    {
      // The effect's own text comes first, followed by the generic line that holds the amount and
      // the rounded interval.
      return effect.description.Text + " " + GetDetailDescription();
    }

    string GetDetailDescription()
    {
      return GetText(
        "VillagerPerk_Generic_GrowingResolveEffect_Description",
        GetAmountText(),
        Mathf.RoundToInt(interval)
      );
    }

    public override string GetAmountText()
    {
      // Positive resolve gets an explicit sign, e.g. 3 becomes "+3"; negative values use the
      // second section of the format.
      return effect.resolve.ToString("+0;‑0;");
    }
  }
}
