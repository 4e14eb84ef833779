/*
 * Describes one workshop recipe as a Unity asset: the produced good, ingredient sets where any one
 * good of a set can fill it, and a base production time.
 */
using System.Linq;
using Rendania.Model;
using UnityEngine;
using Texture = UnityEngine.Texture;

namespace Rendania.Buildings {

[CreateAssetMenu(menuName = "Rendania/Recipe/Workshop Recipe")]
public class WorkshopRecipeModel : RecipeModel, IPreviewableModel {
    public GoodRef producedGood;
    public GoodsSet[] requiredGoods;
    public float productionTime = 10f;

    private Texture G => grade?.textIcon.texture;
    public Sprite Icon => producedGood.good?.icon;

    /// <summary>
    /// True when two non-empty sets start with the same good; null or single-set lists are never
    /// flagged.
    /// </summary>
    bool RequiredGoodsNotValid() {
        if (requiredGoods == null || requiredGoods.Length <= 1)
            return false;

        // two ingredients can't be the same (they are in the first set!)
        foreach (GoodsSet set in requiredGoods) {
            if (set.goods.Length == 0) continue;
            int count = requiredGoods.Count((r) => r.goods.Length != 0 && r.goods.First().good == set.goods.First().good);
            if (count > 1) {
                return true;
            }
        }

        return false;
    }

    public override string GetProducedGood() => producedGood.Name;
}

}
