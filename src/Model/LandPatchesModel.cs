/*
 * Defines a settings asset of land patch tiers. Each tier has a size, a two-component amount and
 * the patch models it may use.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.AddressableAssets;
using Rendania.Model.LandPatches;
using Rendania.Buildings.UI;
using System.Linq;

namespace Rendania.Model {

  [CreateAssetMenu(menuName = "Rendania/Settings/Land Patches Container")]
  public class LandPatchesContainer : SO {

    public LandPatchTier[] patchTiers;

    /// <summary>
    /// Orders tiers by width plus height. A 3×4 tier (7) goes before a 5×5 tier (10), and tiers
    /// with equal sums keep their order.
    /// </summary>
    void Sort() {
      patchTiers = patchTiers.OrderBy(r => r.size.x + r.size.y).ToArray();
    }
  }

  [System.Serializable]
  public class LandPatchTier {

    public Vector2Int size;
    public Vector2Int amount;
    public LandPatchModel[] patches;

  }

}
