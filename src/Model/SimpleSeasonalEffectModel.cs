/*
 * Seasonal effect asset that wraps one EffectModel. Its name, description, icon and positivity
 * come from that effect. Apply and Revert forward to the effect's Apply and Remove, always with
 * context None and 0.
 */
using System;
using Rendania.Model.Effects;
using UnityEngine;

namespace Rendania.Model
{
  [Serializable]
  public class SimpleSeasonalEffectModel : SO, ISeasonalEffectModel
  {
    public int difficultyCost;
    public LabelModel costLabel;
    public int hostilityLevel;
    public Season season;
    public bool stacksWithHostility;
    public bool stacksWithYear;
    public bool removeAfterYear;
    public EffectModel effect;

    public bool isInCustomMode = true;

    public SeasonEffectType Type => SeasonEffectType.SimplePerk;
    public bool IsPositive => effect.IsPositive;
    public bool IsInCustomMode => isInCustomMode;
    public int HostilityLevel => hostilityLevel;
    public string DisplayName => effect.DisplayName;
    public string Description => effect.Description;
    public Season Season => season;
    /// <summary>
    /// Only the icon is null-guarded. The other effect-backed members and Apply and Revert require
    /// effect to be assigned.
    /// </summary>
    public Sprite Icon => effect?.GetIcon();

    public void Apply() => effect.Apply(EffectContextType.None, 0);
    /// <summary>
    /// Revert mirrors Apply with identical arguments, so the same context and value are passed on
    /// removal.
    /// </summary>
    public void Revert() => effect.Remove(EffectContextType.None, 0);
  }
}
