/*
 * Data asset describing a faction: whether it is active, its city influence range, its display
 * names, its trade-route frame sprite and the goods it wants.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.WorldMap.Model
{
    [CreateAssetMenu(menuName = "Rendania/Faction")]
    public class FactionModel : SO, IModel
    {
        public bool isActive = true;

        [Header("Influence")]
        public Vector2Int cityInfluenceRange;

        [Header("Presentation")]
        public LocaText displayName;
        public LocaText tradeTownName;
        public Sprite tradeRoutesFrame;

        [Header("Trade")]
        public GoodModel[] wantedGoods;


        /// <summary>
        /// Explicit IModel implementation backed by the isActive field.
        /// </summary>
        bool IModel.IsActive => isActive;
    }
}
