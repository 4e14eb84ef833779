/*
 * Defines a negative effect that removes up to maxKilled villagers when applied. Without
 * specificProfession, it picks at random among living villagers, optionally limited to one race.
 * With specificProfession, it finds the villager of that profession nearest to the last removed
 * resource and adds that villager's coworkers. Kill and CanBePicked are virtual, so a subclass can
 * change what happens to a chosen villager and who may be chosen.
 */
using Rendania.Characters.Villagers;
using Rendania.Model.State;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rendania.Model.Effects {
  [CreateAssetMenu(menuName = "Rendania/Effects/Villagers Death")]
  public class VillagersDeathEffectModel : EffectModel {
    public int maxKilled = 3;
    public bool specificProfession;

    [AllowedNull]
    public RaceModel specificRace;
    public LocaText reason;

    [AllowedNull]
    public ProfessionModel profession;

    public override bool IsPerk => false;
    public override bool IsPositive => false;
    protected override string FormatedDescription => GetDescription();
    protected override string GetDescriptionInfo => "{0} - max killed, {1} - optional dynamic race name";

    /// <summary>
    /// Without a race, only maxKilled goes into the text; with one, the race's display name for
    /// that count is added as a second argument.
    /// </summary>
    string GetDescription() {
      if (specificRace == null) return GetText(description.key, maxKilled);
      return GetText(
          description.key,
          maxKilled,
          specificRace.GetDisplayNameFor(maxKilled)
      );
    }

    protected override void OnApply(EffectContextType contextType, int contextId) {
      if (!specificProfession) KillRandomVillagers(contextType, contextId);
      else KillByProfession(contextType, contextId);
    }

    public override string GetAmountText() => maxKilled.ToString();

    public override int GetIntAmount() => maxKilled;

    void KillRandomVillagers(
        EffectContextType contextType,
        int contextId
    ) {
      // The count is capped by the number of eligible villagers, so maxKilled 3 with only 2
      // eligible kills 2, and the loop never indexes past the shuffled list.
      int amount = Mathf.Min(
          maxKilled,
          SO.VillagersService.Villagers.Values.Count(CanBePicked)
      );

      var toKill = SO.VillagersService.Villagers.Values
          .Where(CanBePicked)
          .ToList()
          .Shuffle();

      for (int i = 0; i < amount; i++) {
        Kill(toKill[i], VillagerLossType.Death, reason.key, contextType, contextId);
      }
    }

    void KillByProfession(
        EffectContextType contextType,
        int contextId
    ) {
      // Nothing happens when the profession count is zero; this path does not consult CanBePicked.
      if (SO.VillagersService.GetProfessionCount(profession.Name) == 0) return;

      Villager nearest = FindNearestVillager();
      // A villager with no workplace is killed alone, which is one death regardless of maxKilled.
      if (!nearest.HasWorkplace()) {
        Kill(nearest, VillagerLossType.Death, reason.key, contextType, contextId);
        return;
      }

      var toKill = FindCooworkersToKill(nearest);
      KillFromList(toKill, contextType, contextId);
    }

    /// <summary>
    /// Distance is measured to the world position of the last removed resource.
    /// </summary>
    Villager FindNearestVillager() {
      var lastRemovedResourcePos = SO.ResourcesService.LastRemovedResource.ToWorld();
      return SO.VillagersService.Professions[profession.Name]
          .MinBy(vill => Vector3.Distance(vill.Position, lastRemovedResourcePos));
    }

    /// <summary>
    /// The nearest villager sits at index 0, so it is killed whenever maxKilled is at least 1; its
    /// coworkers are every other villager sharing its workId.
    /// </summary>
    List<Villager> FindCooworkersToKill(Villager nearest) {
      var toKill = new List<Villager>() { nearest };
      foreach (var v in SO.VillagersService.Villagers.Values) {
        if (v != nearest && v.state.workId == nearest.state.workId) {
          toKill.Add(v);
        }
      }
      return toKill;
    }

    void KillFromList(List<Villager> toKill, EffectContextType contextType, int contextId) {
      // Stops at the smaller of the list size and maxKilled, so with maxKilled 3 and a list of
      // five, only the first three are killed.
      for (int i = 0; i < toKill.Count && i < maxKilled; i++) {
        Kill(toKill[i], VillagerLossType.Death, reason.key, contextType, contextId);
      }
    }

    protected virtual void Kill(Villager villager, VillagerLossType type, string reason, EffectContextType contextType, int contextId) {
      villager.Die(type, reason, true);
    }

    protected virtual bool CanBePicked(Villager villager) {
      if (specificRace != null && villager.raceModel != specificRace)
        return false;
      return villager.state.isAlive;
    }

    protected override Sprite GetDefaultIcon() => overrideIcon;

    protected override Color GetTypeColor() => SO.Settings.RewardColorVillagersDeath;

    public override bool HasImpactOn(Buildings.BuildingModel building) => false;
  }
}
