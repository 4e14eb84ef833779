/*
 * Order asset holding display data, one or more alternative logic sets and their rewards. An
 * OrderState picks one set by setIndex, and GetLogics and GetRewards resolve that index. A set may
 * override the order's rewards; otherwise the order-level rewards apply. GetProblems walks each
 * logic in each set and collects the problems it reports.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Rendania.WorldMap;
using Sirenix.OdinInspector;
using Rendania.Model.Effects;
using Sirenix.Serialization;

namespace Rendania.Model.Orders
{
  [CreateAssetMenu(menuName = "Order")]
  public class OrderModel : SO, IPreviewableModel, IModel, IValidable
  {
    public const string GeneralTab = "General";
    public const string LogicsTab = "Logics";
    public const string RewardsTab = "Rewards";
    public const string TutorialTab = "Tutorial";

    Sprite IPreviewableModel.Icon => GetIcon();

    bool IModel.IsActive => isActive;

    public LocaText displayName;
    public bool hasCustomDeliverText;
    public LocaText customDeliverText;
    public ModelTag[] usabilityTags;
    public OrderTierModel[] tiers;
    public BiomeModel[] excludeOnBiomes;
    [AllowedNull] public Configs.WikiTopic tutorialTopicStarted;
    [AllowedNull] public Configs.WikiTopic tutorialTopicCompleted;
    public bool canBeFailed;
    public float timeToFail;

    /// <summary>
    /// NonSerialized keeps Unity's serializer off this field, while OdinSerialize has Odin
    /// serialize it. This matters because OrderLogic is abstract, and Unity's serializer does not
    /// store abstract element types polymorphically.
    /// </summary>
    [System.NonSerialized, OdinSerialize]
    public OrderLogicsSet[] logicsSets;

    [AllowedNull]
    public OrderModel unlockAfter;

    public EffectModel[] rewards;
    public EffectModel reputationReward;

    private string NewName
    {
      get => Name;
      set => Rename(value);
    }

    public bool isActive = true;

    public Sprite GetIcon()
    {
      // Every guard returns null rather than throwing, so an order without logics shows no icon.
      if (logicsSets == null
        || logicsSets.Length == 0
        || logicsSets[0] == null
        || logicsSets[0].logics.Length == 0)
        return null;

      return logicsSets[0].logics[0].Icon;
    }

    /// <summary>
    /// All returns true for an empty rewards array, so an order with no rewards counts as unlocked.
    /// </summary>
    public bool IsUnlocked() => rewards.All(r => r.CanBeDrawn());

    public OrderLogic[] GetLogics(OrderState order) => GetLogics(order.setIndex);
    /// <summary>
    /// setIndex must be a valid index into logicsSets; no range check is made here.
    /// </summary>
    public OrderLogic[] GetLogics(int setIndex) => logicsSets[setIndex].logics;

    public EffectModel[] GetRewards(OrderState order) => GetRewards(order.setIndex);
    public EffectModel[] GetRewards(int setIndex)
    {
      // Example: a set with overrideRewards false returns the order-level rewards even if its own
      // rewards array is filled.
      if (!logicsSets[setIndex].overrideRewards)
        return rewards;

      return logicsSets[setIndex].rewards;
    }

    public List<string> GetProblems()
    {
      var problems = new List<string>();

      CheckForLogicsProblems(problems);

      return problems;
    }

    private void CheckForLogicsProblems(List<string> problems)
    {
      foreach (var set in logicsSets)
        foreach (var logic in set.logics)
          problems.AddRange(logic.GetProblems());
    }
  }


  [System.Serializable]
  public class OrderLogicsSet
  {
    [Space]
    public OrderDifficulty difficulty;
    [OdinSerialize] public OrderLogic[] logics;
    public bool overrideRewards;
    [AllowedNull]
    public EffectModel[] rewards;
  }

  [System.Serializable]
  public class OrderSlotModel
  {
    public OrderDifficulty difficulties;
    public float activeFrom;
    public OrderTierModel tier;
  }
}
