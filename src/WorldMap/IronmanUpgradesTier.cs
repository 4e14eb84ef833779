/*
 * Asset grouping capital upgrades into one ironman tier with an order and a color. Its private
 * helpers find upgrades by reward class name and overwrite each listed upgrade's ironman price.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using UnityEngine;

namespace Rendania.WorldMap {
  [CreateAssetMenu(menuName = "Rendania/Capital/Ironman Upgrades Tier")]
  public class IronmanUpgradesTier : SO {

    public int order;
    public Color color;
    public List<CapitalUpgradeModel> upgrades;

    /// <summary>
    /// Compares against the reward's runtime class name without its namespace.
    /// </summary>
    List<CapitalUpgradeModel> Find(string type) {
      return upgrades
        .Where(u => u.rewards.Any(r => r.GetType().Name == type))
        .ToList();
    }

    /// <summary>
    /// Builds a three-entry price using settings.metaCurrencies at indexes 0, 1 and 2, in parameter
    /// order. Entries with an amount of zero or less are then dropped, so (10, 0, 5) leaves two
    /// entries.
    /// </summary>
    void SetPrices(int food, int machinery, int artifacts) {
      Settings settings = Settings.LoadEditorSettings();
      foreach (var upgrade in upgrades) {
        upgrade.ironmanPrice = new[] {
          new MetaCurrencyRef() {
            amount = food,
            currency = settings.metaCurrencies[0]
          },
          new MetaCurrencyRef() {
            amount = machinery,
            currency = settings.metaCurrencies[1]
          },
          new MetaCurrencyRef() {
            amount = artifacts,
            currency = settings.metaCurrencies[2]
          }
        };
        upgrade.ironmanPrice = upgrade.ironmanPrice
          .Where(p => p.amount > 0)
          .ToArray();
        upgrade.SetAsDirty();
      }
    }
  }
}
