/*
 * Per-biome reputation settings: the goal and penalty thresholds, penalty rates, reward picks and
 * grace period.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Biome Reputation" )]
  public class BiomeReputationConfig : SO
  {
    public int reputationToWin = 12;
    public int reputationPenaltyToLoose = 12;
    public float reputationPenaltyPerSec = 0.0034f;
    public int baseReputationRewardsPicks = 3;
    public int initialReputationRewards = 3;
    public int reputationPenaltyPerReputation = -1;
    public float baseGracePeriod;

    /// <summary>
    /// Multiplies the per-second rate by 60 and keeps two decimals; for example, 0.0034 gives
    /// 0.204, which shows as 0.20.
    /// </summary>
    string ReputationPenaltyPerMin => ( reputationPenaltyPerSec * 60 ).ToString( "0.00" );
  }
}
