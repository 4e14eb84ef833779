/*
 * Editor helpers that rescale every good amount in every set by a fixed factor, with undo support.
 */
using UnityEngine;
using Random = System.Random;

namespace Rendania.Model
{
    [CreateAssetMenu (menuName = "Rendania/Tables/Goods Sets")]
    public class GoodsSetTable : SO
    {
        public GoodsSet[] sets;

        void ScaleToHard () => Scale (1.5f);

        void ScaleToVeryHard () => Scale (2f);

        void ScaleToImp () => Scale (3f);

        void Scale (float amount)
        {
            // Registered before any amount changes, so one undo restores the whole table.
            RegisterForUndo (this, "Goods Table Scalling");
            foreach (var set in sets)
            foreach (var good in set.goods)
                good.amount = Mathf.RoundToInt (good.amount * amount);
        }

        void ScaleAndRound (float amount)
        {
            RegisterForUndo (this, "Goods Table Scalling");
            foreach (var set in sets)
            foreach (var good in set.goods)
                good.amount = Mathf.RoundToInt (Mathf.RoundToInt (good.amount * amount) / 5f) * 5;
        }
    }
}
