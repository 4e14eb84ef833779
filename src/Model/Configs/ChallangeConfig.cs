/*
 * Challenge asset listing the base rewards and the score sources used to rate a run. Each
 * ChallengeScoreSource pairs a label and a tooltip with basePoints. The flat sources cover a win,
 * per-unit counts and bonuses for no villagers dying or leaving. Impatience, years, population and
 * currency each pair an integer threshold per tier with that tier's source. The asset also sets
 * the embark bonus and modifier counts.
 */
using QFSW.QC.Utilities;
using System;
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenuAttribute( menuName = "Rendania/Configs/Challenge" )]
  public class ChallengeConfig : SO
  {
    [Header( "General" )]
    public MetaCurrencyRef[] baseRewards;

    [Header( "General Score" )]
    public ChallengeScoreSource winScore;
    public ChallengeScoreSource perReputationScore;
    public ChallengeScoreSource perImpatienceLeftScore;
    public ChallengeScoreSource perOrderCompletedScore;
    public ChallengeScoreSource perRegularEventSolvedScore;
    public ChallengeScoreSource perDangerousEventSolvedScore;
    public ChallengeScoreSource perForbiddenEventSolvedScore;
    public ChallengeScoreSource noVillagerDiedScore;
    public ChallengeScoreSource noVillagerLeftScore;

    /// <summary>
    /// There are three tiers here; each threshold sits next to the score source of the same tier,
    /// and nothing in this asset enforces their order.
    /// </summary>
    [Header( "Max Impatience Score" )]
    public int maxImpatienceForT1;
    public ChallengeScoreSource maxImpatienceT1Score;
    public int maxImpatienceForT2;
    public ChallengeScoreSource maxImpatienceT2Score;
    public int maxImpatienceForT3;
    public ChallengeScoreSource maxImpatienceT3Score;

    /// <summary>
    /// Years has four tiers, one more than the other tiered groups.
    /// </summary>
    [Header( "Years Score" )]
    public int yearsForT1;
    public ChallengeScoreSource yearsT1Score;
    public int yearsForT2;
    public ChallengeScoreSource yearsT2Score;
    public int yearsForT3;
    public ChallengeScoreSource yearsT3Score;
    public int yearsForT4;
    public ChallengeScoreSource yearsT4Score;

    [Header( "Population Score" )]
    public int populationForT1;
    public ChallengeScoreSource populationT1Score;
    public int populationForT2;
    public ChallengeScoreSource populationT2Score;
    public int populationForT3;
    public ChallengeScoreSource populationT3Score;

    [Header( "Currency Score" )]
    public int currencyForT1;
    public ChallengeScoreSource currencyT1Score;
    public int currencyForT2;
    public ChallengeScoreSource currencyT2Score;
    public int currencyForT3;
    public ChallengeScoreSource currencyT3Score;

    [Header( "General" )]
    public int embarkBonuses = 4;

    /// <summary>
    /// The default mix is one positive modifier against three negative ones.
    /// </summary>
    public int positiveModifiers = 1;
    public int negativeModifiers = 3;
  }

  [Serializable]
  public class ChallengeScoreSource
  {
    public LocaText label;
    public LocaText tooltip;
    public int basePoints;
  }
}
