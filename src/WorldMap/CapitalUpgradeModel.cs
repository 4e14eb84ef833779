/*
 * Asset describing one capital upgrade: its normal and ironman prices, required level, icon,
 * names, labels and rewards. Its private helpers each edit one of these fields and call SetAsDirty
 * after the change.
 */
using System.Linq;
using Rendania.Model;
using Rendania.Model.Meta;
using Rendania.Model.State;
using UnityEngine;

namespace Rendania.WorldMap {
  [CreateAssetMenu(menuName = "Rendania/Capital/Upgrade")]
  public class CapitalUpgradeModel : SO {

    public MetaCurrencyRef[] price;
    public MetaCurrencyRef[] ironmanPrice;

    public int requiredLevel;

    public Sprite icon;

    public LocaText displayName;
    public LocaText ironmanDisplayName;

    public LabelModel ironmanLabel;
    public LabelModel label;

    [AllowedNull]
    public LabelModel drawTag;

    public MetaRewardModel[] rewards;

    void SetDrawTag() {
      drawTag = label;
      SetAsDirty();
    }

    /// <summary>
    /// Returns true only when every reward can be drawn. With an empty rewards array, All returns
    /// true.
    /// </summary>
    public bool CanBeDrawn() {
      return rewards.All(r => r.CanBeDrawn());
    }

    void LevelUp() {
      requiredLevel++;
      SetAsDirty();
    }

    void LevelDown() {
      requiredLevel--;
      SetAsDirty();
    }

    void SortPrice() {
      price = price
        .OrderBy(p => p.currency.Order)
        .ToArray();
      SetAsDirty();
    }

    /// <summary>
    /// Each price entry is copied into a new MetaCurrencyRef, so halving the amounts leaves price
    /// untouched. Amounts round up, so 5 becomes ceil(2.5) = 3.
    /// </summary>
    void SetIronmanPrice() {
      ironmanPrice = price
        .Select(p => new MetaCurrencyRef() { amount = p.amount, currency = p.currency })
        .ToArray();
      foreach (var f in ironmanPrice) {
        f.amount = Mathf.CeilToInt((float)f.amount / 2);
      }
      SetAsDirty();
    }

    void SetAsLow() => AddTo(0);

    void SetAsMedium() => AddTo(1);

    void SetAsHigh() => AddTo(2);

    /// <summary>
    /// Adds this upgrade to the ironman tier at the given index in the editor settings, which is 0,
    /// 1 or 2 for the three callers. If the upgrade is already listed, nothing changes, so repeated
    /// calls leave a single entry.
    /// </summary>
    void AddTo(int index) {
      if (GetTier(index).upgrades.Contains(this)) return;
      GetTier(index).upgrades.Add(this);
      GetTier(index).SetAsDirty();
    }

    IronmanUpgradesTier GetTier(int index)
      => Settings.LoadEditorSettings().ironmanUpgradesTiers[index];

  }
}
