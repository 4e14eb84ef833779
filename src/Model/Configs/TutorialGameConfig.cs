/*
 * Asset describing the tutorial game: biome, start field, seed, names and lock tooltip. It also
 * holds the goods and rewards granted, and a required meta reward that is marked AllowedNull so it
 * can be left empty.
 */
using Rendania.Model.Meta;
using Rendania.WorldMap;
using UnityEngine;
using UnityEngine.Serialization;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Tutorial Game")]
    public class TutorialGameConfig : SO
    {
        public BiomeModel biome;
        public Vector3Int field;
        public int seed;
        public LocaText displayName;
        public LocaText townName;
        public LocaText lockedTooltip;
        [AllowedNull] public MetaRewardModel requiredMetaReward;

        public GoodRef[] goods;
        public MetaRewardModel[] rewards;
        public MetaCurrencyRef[] currencyRewards;
    }
}
