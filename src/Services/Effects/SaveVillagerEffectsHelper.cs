/*
 * Lets a villager who would otherwise be lost be saved by paying goods, using the save effects
 * named in the state's active list. Both CanSaveVillager and the lookup inside SaveVillager scan
 * that list in order and take the first effect whose price the main storage can cover. Calling
 * CanSaveVillager first avoids the exception thrown when none is affordable. After paying,
 * SaveVillager publishes an info alert with the effect, price and reason, broadcast from the
 * villager's last workplace.
 */
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Model.Effects;
using Rendania.Services.Monitors;
using System;
using System.Collections.Generic;

namespace Rendania.Services.Effects
{
  public class SaveVillagerEffectsHelper : Serviceable
  {
    private List<string> activeEffects => StateService.Effects.saveVillagersForGoodsEffects;

    public bool CanSaveVillager()
    {
      foreach (var effectName in activeEffects)
        if (StorageService.Main.IsAvailable(GetEffect(effectName).price))
          return true;

      return false;
    }

    public void SaveVillager(Villager villager, VillagerLossType lossType, string reasonKey)
    {
      var effect = GetSaveEffect();

      StorageService.Main.Remove(effect.price.ToGood());
      PublishNews(effect, villager, lossType, reasonKey);
    }

    private void PublishNews(SaveVillagerForGoodsEffectModel effect, Villager villager, VillagerLossType lossType, string reasonKey)
    {
      NewsService.PublishNews(
        GetText("Villagers_SavedAlert_Header", effect.DisplayName),
        GetText("Villagers_SavedAlert_Description", effect.price.GetNameWithIcon(), effect.price.amount, GetText(reasonKey)),
        severity: AlertSeverity.Info,
        icon: Settings.monitorsConfig.villagerSavedIcon,
        broadcaster: FindWorkplace(villager)
      );
    }

    private Building FindWorkplace(Villager villager)
    {
      // A last work id missing from the buildings dictionary yields null, so the alert is
      // published with a null broadcaster.
      if (!BuildingsService.Buildings.ContainsKey(villager.state.lastWorkId))
        return null;

      return BuildingsService.Buildings[villager.state.lastWorkId];
    }

    private SaveVillagerForGoodsEffectModel GetSaveEffect()
    {
      // Must use the same order and affordability test as CanSaveVillager so that a true answer
      // there guarantees an effect is found here.
      foreach (var effectName in activeEffects)
      {
        var effect = GetEffect(effectName);

        if (StorageService.Main.IsAvailable(effect.price))
          return effect;
      }

      // Reached when no listed effect is affordable, including when the list is empty.
      throw new Exception("Can't afford to pay for any save effect!");
    }

    private SaveVillagerForGoodsEffectModel GetEffect(string name)
    {
      return Settings.GetEffect(name) as SaveVillagerForGoodsEffectModel;
    }
  }
}
