/*
 * Objective that counts water uses, either of one WaterModel or, when water is null, of any water
 * type, and completes once the count reaches amount. InitState can seed the count from
 * StatsService totals. OnWaterUsed then adds one per call from a workshop using matching water.
 * Texts and icon switch between the any-water and specific-water config entries.
 */
using System.Linq;
using UnityEngine;
using Rendania.Buildings;

namespace Rendania.Model.Orders
{
  [System.Serializable]
  public class WaterUsedLogic : OrderLogic
  {
    public override OrderLogicType Type => OrderLogicType.WaterUsed;
    public override bool Timed => false;
    public override Sprite Icon => GetIcon();
    public override Sprite TypeIcon => null;
    public override string DisplayName => GetDisplayName();
    public override string Description => GetDescription();

    public bool startWithCurrentValue;
    public int amount;
    [AllowedNull] public WaterModel water;

    private Sprite GetIcon()
    {
      // A specific water shows its own icon; the any-water case uses the config icon.
      if (!AnyType())
        return water?.Icon;

      return Config?.anyWaterUsedIcon;
    }

    private string GetDisplayName()
    {
      if (AnyType())
        return GetText(Config.anyWaterUsedName.key);

      return GetText(Config.waterUsedName.key, water.displayName);
    }

    private string GetDescription()
    {
      if (AnyType())
        return GetText(Config.anyWaterUsedDesc.key, amount);

      return GetText(Config.waterUsedDesc.key, amount, water.GetNameWithIcon());
    }
    
    public override string GetObjectiveText(ObjectiveState state)
    {
      if (AnyType())
        return GetText(Config.anyWaterUsedObjective.key, GetAmountText(state));

      return GetText(Config.waterUsedObjective.key, GetAmountText(state), water.displayName);
    }

    public override string GetAmountText() => amount.ToString();
    public override string GetAmountText(ObjectiveState state) => RichTextService.GetRichRangeText(state.amount, amount);

    public override void InitState(ObjectiveState state)
    {
      if (!startWithCurrentValue)
        return;

      state.amount = GetInitValue();
      // Completion is set at once, so an objective already met by past usage starts completed.
      state.completed = IsCompleted(state);
    }

    private int GetInitValue()
    {
      // For any type, the starting value sums StatsService usage over every water in
      // Settings.Waters.
      if (water == null)
        return Settings.Waters.Sum(StatsService.GetWaterUsed);

      return StatsService.GetWaterUsed(water);
    }

    public override bool IsCompleted(ObjectiveState state) => state.amount >= amount;
    public override void Complete() { }

    public void OnWaterUsed(ObjectiveState state, Workshop workshop)
    {
      // Any-type logics count every call; otherwise the workshop's water must match by reference.
      if (!AnyType() && workshop.GetWaterType() != water)
        return;

      state.amount++;
    }

    public override bool CanBePicked() => MetaPerksService.IsRainpunkEnabled();

    private bool AnyType() => this.water == null;
  }
}
