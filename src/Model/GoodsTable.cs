/*
 * Picks a random subset of goods, with the count chosen within the amounts range.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.View;
using UnityEngine;
using Random = System.Random;

namespace Rendania.Model
{
    [CreateAssetMenu (menuName = "Rendania/Tables/Goods")]
    public class GoodsTable : SO
    {
        public Vector2Int amounts = new Vector2Int (2, 3);
        [SerializeField] GoodRef[] goods;

        public List<Good> GetRandom (Random rng = null) =>
            ArrayShuffler.ShuffleToNew (goods, rng).Take (amounts.Random (rng)).Select (g => g.ToGood ()).ToList ();

        /// <summary>
        /// True when the table has fewer goods than the minimum pick count.
        /// </summary>
        bool NotEnoughGoods () => goods.Length < amounts.x;
    }
}
