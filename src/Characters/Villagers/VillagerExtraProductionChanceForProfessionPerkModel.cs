/*
 * Perk asset that raises the extra production chance for one profession only, storing it in a
 * dictionary keyed by the profession's Name so chances for different professions stay apart; apply
 * adds chance and remove subtracts it.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Characters.Villagers
{
  [CreateAssetMenu(
    menuName = "Rendania/Villager Perk/Extra Production Chance For Profession"
  )]
  public class VillagerExtraProductionChanceForProfessionPerkModel : VillagerPerkModel
  {
    public ProfessionModel profession;
    [Range(0, 1)]
    public float chance = .1f;
    public Sprite icon;

    /// <summary>
    /// profession must be assigned, or building the text throws; the base class preview catches
    /// that and shows a placeholder.
    /// </summary>
    protected override string FormatedDescription =>
      TryFormat(description.Text, profession.displayName, GetAmountText());

    protected override string GetDescriptionInfo => "{0} - profession Name, {1} - chance";

    public override Sprite Icon => icon;

    protected override void OnApply(Villager villager)
    {
      var chances = villager.state.perks.professionsExtraProductionChances;

      // The entry is created at 0 on first apply so that += always finds a key.
      if (!chances.ContainsKey(profession.Name))
        chances.Add(profession.Name, 0);

      chances[profession.Name] += chance;
    }

    protected override void OnRemove(Villager villager)
    {
      var chances = villager.state.perks.professionsExtraProductionChances;

      // With no entry there is nothing to subtract; an entry brought back to 0 is kept rather than
      // deleted.
      if (!chances.ContainsKey(profession.Name))
        return;

      chances[profession.Name] -= chance;
    }

    public override void OnUpdate(Villager villager, VillagerDynamicPerkState state) { }

    public override string GetAmountText()
    {
      return GetPercentage(chance);
    }
  }
}
