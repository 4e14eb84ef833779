/*
 * Defines a relic building asset and the plain data classes nested in it: how many workplaces it
 * has, how dangerous it is, its sounds, and the work, goods, rewards and effects for each
 * difficulty and decision. Every per-decision getter goes through GetDecisionFor, which uses
 * GetDifficulty. So a difficulty index outside the configured range falls back to the nearest end,
 * and a decision index is clamped into its array. The private predicates each test one field
 * combination, such as dynamic rewards set alongside per-decision reward tables. FillDecisions and
 * FillDecisionsWithSameTime register undo, then copy the first difficulty's decisions into every
 * difficulty.
 */
using System;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.Model.Sound;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/Relic")]
    public class RelicModel : UpgradableBuildingModel
    {
        private const string CategoryRelic = "Relic";
        private const string CategoryDifficulty = "Diff";
        private const string CategoryOrder = "Order";

        public LabelModel label;
        [AllowedNull]
        public Sprite overrideIndicatorIcon;
        public ModelTag[] relicsTags;
        public DangerLevel dangerLevel;
        public ProfessionModel profession;
        [AllowedNull]
        public EffectModel spawnEffect;

        public bool hasOrder;
        [AllowedNull]
        public OrderModel orderModel;
        public bool isClickable = true;

        public WorkplaceModel[] workplaces;
        /// <summary>
        /// Used only by WorkTimeTooLow, which subtracts this once per workplace from a decision's
        /// working time.
        /// </summary>
        public float workTimeReducedPerWorker = 10f;

        public bool forceRequirements;
        public bool hideRequirementsPanel;
        public bool overridePanelButton;
        public RelicInteractionType interactionType;
        public LocaText panelButtonText;

        [Header("Sounds")]
        [AllowedNull]
        public SoundRef staticLoop;
        [AllowedNull]
        public SoundRef investigationStartSound;
        [AllowedNull]
        public SoundRef resolvedSound;
        [AllowedNull]
        public SoundRef removedSound;

        [Header("Solving")]
        public bool isGladeEvent = true;
        public bool isInDemo = true;
        public bool removeAfter;
        public float removeAfterDelay;
        public string removeAfterAnim;

        /// <summary>
        /// GetDifficulty reads the first and last entries as the lowest and highest difficulty. An
        /// index between them must equal some entry's difficulty value.
        /// </summary>
        public RelicDifficulty[] difficulties;
        /// <summary>
        /// True means rewardsTiers apply and decisionsRewards should be empty; false means the
        /// reverse, with one decisionsRewards entry per decision.
        /// </summary>
        public bool hasDynamicRewards;
        public RewardStep[] rewardsTiers;
        public EffectsTable[] decisionsRewards;

        /// <summary>
        /// Chooses between effectsTiers (true) and activeEffects (false). The Useless predicates
        /// flag the set that is ignored.
        /// </summary>
        public bool hasDynamicEffects;
        public bool isContinuous;
        public bool areEffectsPermanent;
        public bool removeEffectsByStacks;
        public EffectStep[] effectsTiers;
        public EffectModel[] activeEffects;

        public Relic prefab;

        public override Building Prefab => prefab;

        public override ProfessionModel Profession => profession;

        public override bool IsProductionBuilding => false;

        public override int WorkplacesCount => workplaces.Length;

        /// <summary>
        /// Relies on the DangerLevel ordering: anything at DangerousBuilding or above is also
        /// negative.
        /// </summary>
        public bool IsNegative => dangerLevel >= DangerLevel.NegativeOrDangerousAttention;

        public bool IsDangerous => dangerLevel >= DangerLevel.DangerousBuilding;

        /// <summary>
        /// Looks only at the first difficulty. More than one decision there means a choice exists.
        /// </summary>
        public bool HasDecision => difficulties[0].decisions.Length > 1;

        public override string AggregationName => displayLabel.Name;

        public bool HasWorkingTime(int difficultyIndex, int decisionIndex) => GetWorkingTime(difficultyIndex, decisionIndex) > 0;

        public float GetWorkingTime(int difficultyIndex, int decisionIndex) =>
            GetDecisionFor(difficultyIndex, decisionIndex).workingTime;

        public bool IsRequiringGoods(int difficultyIndex, int decisionIndex) => GetRequriedGoods(difficultyIndex, decisionIndex).Length != 0;

        public GoodsSet[] GetRequriedGoods(int difficultyIndex, int decisionIndex) =>
            GetDecisionFor(difficultyIndex, decisionIndex).RequriedGoods;

        public bool HasWorkingEffects(int difficultyIndex, int decisionIndex) => GetWorkingEffects(difficultyIndex, decisionIndex).Length != 0;

        public EffectModel[] GetWorkingEffects(int difficultyIndex, int decisionIndex) =>
            GetDecisionFor(difficultyIndex, decisionIndex).workingEffects;

        public MapObjects.AnimHookType GetWorkersAnimType(int difficultyIndex, int decisionIndex) =>
            GetDecisionFor(difficultyIndex, decisionIndex).workersAnimType;

        public string GetWorkersAnimFlag(int difficultyIndex, int decisionIndex) => GetDecisionFor(difficultyIndex, decisionIndex).workersAnimFlag;

        public string GetWorkingAnim(int difficultyIndex, int decisionIndex) => GetDecisionFor(difficultyIndex, decisionIndex).workingAnim;

        /// <summary>
        /// The decision index is clamped. With three decisions, 5 becomes 2 and -1 becomes 0.
        /// </summary>
        public RelicDecision GetDecisionFor(int difficultyIndex, int decisionIndex)
        {
            var d = GetDifficulty(difficultyIndex);
            return d.decisions[Mathf.Clamp(decisionIndex, 0, d.decisions.Length - 1)];
        }

        /// <summary>
        /// With entries at difficulties 1, 2 and 3: index 0 returns the first entry, 5 returns the
        /// last, and 2 returns the entry whose difficulty is 2. With no entries, a new default
        /// instance is returned and not stored.
        /// </summary>
        public RelicDifficulty GetDifficulty(int difficultyIndex)
        {
            if (difficulties.Length == 0)
                return new RelicDifficulty();
            if (difficulties.First().difficulty >= difficultyIndex)
                return difficulties[0];
            else if (difficulties.Last().difficulty <= difficultyIndex)
                return difficulties.Last();
            else
                return difficulties.First(d => d.difficulty == difficultyIndex);
        }

        /// <summary>
        /// Per-decision reward tables are set even though dynamic rewards are on.
        /// </summary>
        private bool HaveUselessRewardSets()
        {
            return hasDynamicRewards && decisionsRewards.Length != 0;
        }

        /// <summary>
        /// Reward tiers are set even though dynamic rewards are off.
        /// </summary>
        private bool HaveUselessRewardsTiers()
        {
            return !hasDynamicRewards && rewardsTiers.Length != 0;
        }

        private bool HaveUselessStaticEffects()
        {
            return hasDynamicEffects && activeEffects.Length != 0;
        }

        private bool HaveUselessEffectsTiers()
        {
            return !hasDynamicEffects && effectsTiers.Length != 0;
        }

        /// <summary>
        /// True if any decision at any difficulty has a positive working time.
        /// </summary>
        private bool HasAnyWorkingTime()
        {
            return difficulties
                .Any(d => d.decisions
                    .Any(a => a.workingTime > 0));
        }

        /// <summary>
        /// With 3 workplaces at 10 each, 30 is subtracted. A decision with working time 25 gives -5
        /// and is flagged. A decision with 0 time is never flagged.
        /// </summary>
        private bool WorkTimeTooLow()
        {
            return difficulties
                .Any(d => d.decisions
                    .Any(a => a.workingTime > 0 && a.workingTime - workplaces.Length * workTimeReducedPerWorker < 0));
        }

        /// <summary>
        /// With an order enabled, this flags any difficulty offering more than one decision, and
        /// any timed decision that also requires goods.
        /// </summary>
        private bool IsOrderTooMuch()
        {
            if (!hasOrder)
                return false;

            if (difficulties.Any(d => d.decisions.Length > 1))
                return true;

            return difficulties
                .Any(d => d.decisions
                    .Any(a => a.workingTime > 0 && a.RequriedGoods.Length != 0));
        }

        /// <summary>
        /// Only checked for static rewards: each difficulty's decision count must equal
        /// decisionsRewards.Length.
        /// </summary>
        private bool AreRewardsAndChoicesMismatched()
        {
            return !hasDynamicRewards
                && difficulties
                    .Any(d => d.decisions.Length != decisionsRewards.Length);
        }

        void AddWorkplace()
        {
            // ForceAdd's result is assigned back to workplaces.
            workplaces = workplaces.ForceAdd(WorkplaceModel.Create());
        }

        void FillDecisions()
        {
            SO.RegisterForUndo(this, "Fill Decisions");

            // Captured before the loop, so replacing the first difficulty's own array still copies
            // from the original decisions.
            var sourceDecisions = difficulties.First().decisions;
            foreach (var diff in difficulties)
            {
                diff.decisions = sourceDecisions
                    .Select(d => d.Copy(GetScaledTime(d, diff)))
                    .ToArray();
            }
        }

        /// <summary>
        /// Every difficulty gets copies carrying the first difficulty's working times unchanged.
        /// </summary>
        void FillDecisionsWithSameTime()
        {
            SO.RegisterForUndo(this, "Fill Decisions");

            foreach (var diff in difficulties)
            {
                diff.decisions = difficulties
                    .First().decisions
                    .Select(d => d.Copy(d.workingTime))
                    .ToArray();
            }
        }

        /// <summary>
        /// Adds 30 per difficulty level and rounds. For example, 45.4 at difficulty 2 gives 105.4,
        /// which becomes 105. Copy keeps the original time when the result is 0 or less.
        /// </summary>
        float GetScaledTime(RelicDecision d, RelicDifficulty diff)
        {
            return Mathf.RoundToInt(d.workingTime + diff.difficulty * 30f);
        }
    }

    [Serializable]
    public class RelicDifficulty
    {
        public RelicDecision[] decisions;
        [Space(10)]
        public int difficulty = 1;
        public float effectTimeToStartRatio = 1f;
    }

    [Serializable]
    public class RelicDecision
    {
        public MapObjects.AnimHookType workersAnimType = MapObjects.AnimHookType.Gathering;
        public string workersAnimFlag = "Using";
        public float workingTime;
        public string workingAnim;
        [AllowedNull]
        public LabelModel label;
        [AllowedNull]
        public DecisionTag decisionTag;

        public GoodsSetTable requriedGoods;
        /// <summary>
        /// Shorthand for the sets held in requriedGoods.
        /// </summary>
        public GoodsSet[] RequriedGoods => requriedGoods.sets;

        public EffectModel[] workingEffects;

        /// <summary>
        /// A time of 0 or less keeps this decision's own working time. workingEffects gets a new
        /// array holding the same elements, and the other fields are assigned as they are.
        /// </summary>
        public RelicDecision Copy(float time = 0f)
        {
            return new RelicDecision
            {
                workersAnimType = this.workersAnimType,
                workersAnimFlag = this.workersAnimFlag,
                workingAnim = this.workingAnim,
                label = this.label,
                requriedGoods = this.requriedGoods,
                workingEffects = this.workingEffects.ToList().ToArray(),
                decisionTag = this.decisionTag,
                workingTime = time > 0 ? time : workingTime
            };
        }
    }

    /// <summary>
    /// One tier of the dynamic rewards list, used when hasDynamicRewards is set.
    /// </summary>
    [Serializable]
    public class RewardStep
    {
        public float timeToStart;
        [Tooltip("Optional, guaranteed rewards")]
        public EffectModel[] rewards;
        [Tooltip("Optional, additional rewards")]
        [AllowedNull]
        public EffectsTable rewardsTable;
    }

    /// <summary>
    /// One tier of the dynamic effects list, used when hasDynamicEffects is set.
    /// </summary>
    [Serializable]
    public class EffectStep
    {
        public float timeToStart;
        public string animation;
        public string corsairAnimationKey;
        [AllowedNull]
        public SoundRef effectSound;
        public EffectModel[] effect;
    }
}
