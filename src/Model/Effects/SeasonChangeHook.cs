/*
 * Hook for a season every yearsInterval years; the season's localized name and the interval fill
 * the description, while the amount text is the season enum name rather than a number.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects {
  public class SeasonChangeHook : HookLogic {
    [Range(1, 10)]
    public int yearsInterval = 1;

    public bool anySeason;
    public Season season;

    public bool removeAfterSeasonEnds;

    public override HookLogicType Type => HookLogicType.SeasonChange;

    protected override string FormatedDescription
      => TryFormat(description.Text, SeasonTranslationsHelper.Localize(season), yearsInterval);

    protected override string GetDescriptionInfo => "{0} - season name, {1} - amount";

    public override bool HasImpactOn(BuildingModel building) => false;

    public override bool CanBeDrawn() => true;

    public override string GetAmountText() => season.ToString();
  }
}
