/*
 * Holds an altar offer's villager and meta-value prices, each with an upgrade price, and a regular
 * and an upgraded effect. CanBeDrawn decides whether the offer may be drawn from both effects'
 * states.
 */
using UnityEngine;

namespace Rendania.Model {
  [CreateAssetMenu(menuName = "Rendania/Settings/Altar Effect")]
  public class AltarEffectModel : SO, IModel {

    public int villagersPrice;
    public int villagersPriceUpgrade;

    public int metaValuePrice;
    public int metaValuePriceUpgrade;

    /// <summary>
    /// Marked AllowedNull: an altar entry may have no regular effect, and CanBeDrawn handles that
    /// case.
    /// </summary>
    [AllowedNull]
    public EffectModel regularEffect;
    public EffectModel upgradedEffect;

    bool IModel.IsActive => isActive;

    public bool isActive = true;

    /// <summary>
    /// Forces the upgraded effect's draw limit to 1. The asset is marked dirty only when the value
    /// actually changed.
    /// </summary>
    void SetDrawLimit() {
      if (upgradedEffect.drawLimit != 1) {
        upgradedEffect.drawLimit = 1;
        upgradedEffect.SetAsDirty();
      }
    }

    /// <summary>
    /// The upgraded effect must itself be drawable. A regular effect, when present, must also be
    /// unlocked; when it is null, only the upgraded check counts.
    /// </summary>
    public bool CanBeDrawn() {
      return upgradedEffect.CanBeDrawn()
        && (regularEffect == null || regularEffect.IsUnlocked());
    }

  }

  /// <summary>
  /// Marker attribute with no members, placed on fields that may be left empty.
  /// </summary>
  public class AllowedNull : System.Attribute { }

}
