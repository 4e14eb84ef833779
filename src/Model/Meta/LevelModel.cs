/*
 * A serializable level entry that pairs an experience ceiling with an array of meta rewards.
 */
using System;

namespace Rendania.Model.Meta
{
    [Serializable]
    public class LevelModel
    {
        public int expCeiling;
        public MetaRewardModel[] rewards;
    }
}
