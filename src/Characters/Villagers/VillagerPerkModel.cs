/*
 * Abstract base for villager perk assets. Apply and Remove forward to the subclass hooks OnApply
 * and OnRemove, which normally change fields in the villager's perk state. Description returns
 * either the subclass's formatted text or the raw localized text, depending on formatDescription.
 * Dynamic perks add a VillagerDynamicPerkState keyed by the asset Name, which OnUpdate later
 * receives with the last update time.
 */
using Rendania.Model;
using Newtonsoft.Json;
using UnityEngine;

namespace Rendania.Characters.Villagers
{
  public abstract class VillagerPerkModel : SO
  {
    /* FIELDS */

    public LocaText displayName;
    [Space(20)]
    public bool formatDescription = true;
    [SerializeField]
    protected LocaText description;
    public bool isPositive;
    [AllowedNull]
    public string workerSlotAnim;

    /* PROPERTIES */

    public abstract Sprite Icon { get; }
    /// <summary>
    /// Wraps Description so that an asset with unassigned references shows a placeholder instead of
    /// throwing.
    /// </summary>
    string DescriptionPreview => GetDescriptionPreview();
    public string Description => formatDescription ? FormatedDescription : description.Text;
    public virtual bool IsPerk => true;
    protected virtual string FormatedDescription => description.Text;
    /// <summary>
    /// Text describing what the format placeholders stand for, overridden by each perk that
    /// formats.
    /// </summary>
    protected virtual string GetDescriptionInfo => "No dynamic arguments";
    protected virtual bool DescriptionVisable => true;

    /* EVENTS */

    protected abstract void OnApply(Villager villager);
    protected abstract void OnRemove(Villager villager);

    /* API */

    public void Apply(Villager villager)
    {
      OnApply(villager);
    }

    public void Remove(Villager villager)
    {
      OnRemove(villager);
    }

    string GetDescriptionPreview()
    {
      try
      {
        return Description;
      }
      catch
      {
        return "- fill missing elements -";
      }
    }

    protected void AddToDynamicPerks(Villager villager)
    {
      // Stamps the current game time so the first interval is measured from when the perk was
      // applied.
      villager.state.perks.dynamicPerks.Add(
        new VillagerDynamicPerkState { lastUpdate = GameTimeService.Time, model = Name }
      );
    }

    protected void RemoveFromDynamicPerks(Villager villager)
    {
      // Removes only the first entry with this Name; a perk applied twice has two entries and
      // needs two removals.
      var dynamicPerk = villager.state.perks.dynamicPerks.Find(p => p.model == Name);

      if (dynamicPerk != null)
        villager.state.perks.dynamicPerks.Remove(dynamicPerk);
    }

    public abstract void OnUpdate(Villager villager, VillagerDynamicPerkState state);

    public abstract string GetAmountText();
  }
}
