/*
 * Base for effects that last over a cycle. Subclasses supply text, icon and polarity plus the
 * OnApply and OnRemove hooks. Apply and Remove wrap those hooks with registration in the cycle
 * perks service for perk effects. The description is the subclass text plus an optional duration
 * suffix, and effects sort negatives first, then by display name.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Meta {
public abstract class CycleEffectModel : SO, IPreviewableModel, ITextArgSource, IComparable<CycleEffectModel> {

  [SerializeField] bool hasDuration;
  public int durationInWonGames = 0;

  public abstract string DisplayName { get; }
  public virtual bool HasDuration => IsPerk && hasDuration;
  public string Description => GetFullDescription();

  public LabelModel label;

  public abstract Sprite Icon { get; }

  public abstract bool IsPerk { get; }
  public abstract bool ShowAsModifier { get; }
  public abstract bool IsPositive { get; }

  protected abstract void OnApply();
  protected abstract void OnRemove();

  #region Descriptions

  public virtual string GetDrawLockReason() { return null; }
  public abstract string GetAmountText();
  public abstract string GetRawAmountText();
  protected abstract string GetDescription();

  public string GetFullDescription() {
    // This tests the serialized flag itself, not HasDuration, so the suffix depends on that flag
    // alone.
    if (!hasDuration) { return GetDescription(); }

    return GetDescription() + " " + GetDurationText();
  }

  string GetDurationText() {
    // Zero and one both use the singular key. A duration of 3 uses the plural key with 3 as its
    // argument.
    if (durationInWonGames <= 1) {
      return GetText("CycleEffect_Generic_DurationSufix_1");
    }

    return GetText("CycleEffect_Generic_DurationSufix", durationInWonGames);
  }
  #endregion

  #region Apply/Revert

  /// <summary>
  /// The perk is registered before the subclass hook runs, and Remove keeps the same order.
  /// </summary>
  public void Apply() {
    if (IsPerk) {
      AddPerk();
    }

    OnApply();
  }

  void AddPerk() {
    SO.CyclePerksService.Add(this);
  }

  void RemovePerk() {
    SO.CyclePerksService.Remove(this);
  }

  public void Remove() {
    if (IsPerk) {
      RemovePerk();
    }

    OnRemove();
  }
  #endregion

  public virtual bool CanBeDrawn() {
    return true;
  }

  public virtual Color GetColor() {
    return IsPositive ? SO.Settings.RewardColorCommonPositive : SO.Settings.RewardColorCommonNegative;
  }

  #region ITextArgSource

  string ITextArgSource.GetDescription() { return Description; }

  string ITextArgSource.GetDynamicText(int index) { return GetDescriptionArgument(index); }

  /// <summary>
  /// Index 4 is the duration slot among the text arguments. Other indices return null unless a
  /// subclass overrides this.
  /// </summary>
  protected virtual string GetDescriptionArgument(int index) {
    switch (index) {
      case 4: // durationInWonGames
        return durationInWonGames.ToString();
      default:
        return null;
    }
  }
  #endregion

  public int CompareTo(CycleEffectModel other) {
    // When polarity differs, the positive effect sorts after the negative one. Equal polarity
    // falls back to comparing display names.
    if (other.IsPositive != IsPositive) { return IsPositive ? 1 : -1; }

    return DisplayName.CompareTo(other.DisplayName);
  }

}
}
