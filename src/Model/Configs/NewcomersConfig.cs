/*
 * Asset setting newcomer amounts, the interval and goods amounts, plus the races newcomers can be
 * drawn from with weights.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Newcomers")]
    public class NewcomersConfig : SO
    {
        public Vector2Int baseAmount;
        public Vector2 amountPerYear;
        public float newComersInterval = 20;
        public Vector2Int goodsAmount;

        public RaceChance[] races;
        public GoodRef[] goodsPerVillagers;
    }

    /// <summary>
    /// Exposes the inspector weight and race through the IWeightable Weight and Value members.
    /// </summary>
    [Serializable]
    public class RaceChance : IWeightable<RaceModel>
    {
        /// <summary>
        /// The inspector slider limits the weight to 0–100, with a default of 50.
        /// </summary>
        [Range(0, 100)]
        [SerializeField] int weight = 50;
        public RaceModel race;

        public int Weight => weight;
        public RaceModel Value => race;
    }

}
