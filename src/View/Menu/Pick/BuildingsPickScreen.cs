/*
 * Runs the pre-embark pick screen. Here the player moves goods and reward effects between offer
 * lists and picked lists held in the shared embark-bonuses meta state, paying with preparation
 * points. Show stores the target field and the embark callback, returns every earlier pick to its
 * offer list and redraws. Each slot click moves one entry and redraws through UpdateView, which
 * sorts the lists, refills the slots, recomputes both counters and sets the confirm state. Points
 * come from a base pool and a bonus pool, and spending past the base pool uses up the bonus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model.Meta;
using Rendania.Model.State;
using Rendania.Model.Templates;
using Rendania.Services;
using Rendania.Tutorial.Model;
using Rendania.View.UI;
using Rendania.WorldMap;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Menu.Pick
{
    public class BuildingsPickScreen : WorldMB
    {
        #region Settings

        [Header("Settings")]
        public int maxInOffer = 5;

        #endregion

        [SerializeField]
        private ButtonAdv confirmButton;
        [SerializeField]
        private TMP_Text basePointsCounter;
        [SerializeField]
        private TMP_Text bonusPointsCounter;
        [SerializeField]
        private TooltipTrigger basePointsTooltipTrigger;
        [SerializeField]
        private List<RewardPickSlot> rewardOfferSlots;
        [SerializeField]
        private List<RewardPickSlot> rewardPickedSlots;
        [SerializeField]
        private List<GoodPickSlot> goodsOfferSlots;
        [SerializeField]
        private List<GoodPickSlot> goodsPickedSlots;

        private WorldField field;

        /// <summary>
        /// Assigned in Show and called directly by Confirm, so Show must have run before
        /// confirming.
        /// </summary>
        private Action embarkCallback;

        /// <summary>
        /// The picks live in meta state, not in this component. Every click mutates these lists in
        /// place.
        /// </summary>
        private EmbarkBonusesState State => MetaStateService.EmbarkBonuses;

        private void Start()
        {
            StartButtons();
            StartTriggers();
            PrepareForEvents();
        }

        private void StartButtons()
        {
            confirmButton.OnClick.Subscribe(_ => TryToConfirm()).AddTo(this);
        }

        private void StartTriggers()
        {
            basePointsTooltipTrigger.OnPointerEnter.Subscribe(_ => OnPointerEnter()).AddTo(this);
            basePointsTooltipTrigger.OnPointerExit.Subscribe(_ => OnPointerExit()).AddTo(this);
        }

        private void PrepareForEvents()
        {
            // SkipLatestValueOnSubscribe ignores the current phase at subscription time, so only
            // later phase changes refresh the button.
            TutorialService.Phase
                .SkipLatestValueOnSubscribe()
                .Subscribe(_ => UpdateConfirmButton())
                .AddTo(this);

            WorldBlackboardService.PickedCaravan
                .Subscribe(_ => UpdateConfirmButton())
                .AddTo(this);

            // A picked modifier reward redraws the whole view, not just the confirm button.
            WorldBlackboardService.OnModifierRewardPicked
                .Subscribe(_ => UpdateView())
                .AddTo(this);
        }

        public void Show(WorldField field, Action embarkCallback)
        {
            this.field = field;
            this.embarkCallback = embarkCallback;
            // RestoreState runs before UpdateView, so a reopened screen starts with nothing picked
            // and the full point pool.
            RestoreState();
            UpdateView();
        }

        private void UpdateView()
        {
            // Sorting first puts entries moved back to the end of an option list into their
            // ordered place before the slots are filled.
            SortState();
            UpdateBuildingsSlots();
            UpdateCost();
            UpdateConfirmButton();
        }

        private void UpdateBuildingsSlots()
        {
            UpdateGoodsOfferSlots();
            UpdateGoodsPickedSlots();
            UpdateRewardsOfferSlots();
            UpdateRewardsPickedSlots();
        }

        private void UpdateRewardsOfferSlots()
        {
            int i = 0;
            // Slot i shows the i-th option. HideRest is then given the index one past the last
            // filled slot.
            foreach (var pick in State.effectsOptions)
            {
                var effect = Settings.GetEffect(pick.name);
                GetOrCreate(rewardOfferSlots, i++)
                    .SetUp(pick, effect, CanPickMore(), CanAfford(pick.cost), OnOfferRewardClicked);
            }

            HideRest(rewardOfferSlots, i);
        }

        private void UpdateGoodsOfferSlots()
        {
            int i = 0;
            foreach (var pick in State.goodsOptions)
            {
                GetOrCreate(goodsOfferSlots, i++)
                    .SetUp(pick, CanPickMore(), CanAfford(pick.cost), OnOfferGoodClicked);
            }

            HideRest(goodsOfferSlots, i);
        }

        private void UpdateGoodsPickedSlots()
        {
            int i = 0;
            foreach (var pick in State.goodsPicked)
            {
                // Picked slots always pass true for both flags, so any pick can be returned to the
                // offers at any time.
                GetOrCreate(goodsPickedSlots, i++).SetUp(pick, true, true, OnPickedGoodClicked);
            }

            HideRest(goodsPickedSlots, i);
        }

        private void UpdateRewardsPickedSlots()
        {
            int i = 0;
            foreach (var pick in State.rewardsPicked)
            {
                GetOrCreate(rewardPickedSlots, i++).SetUp(pick, Settings.GetEffect(pick.name), true, true,
                    OnPickedRewardClicked);
            }

            HideRest(rewardPickedSlots, i);
        }

        private void OnOfferRewardClicked(ConditionPickState pick)
        {
            // The same entry object moves between the lists and is appended to the end of the
            // target. UpdateView re-sorts only the option lists, so picked lists keep their click
            // order.
            State.effectsOptions.Remove(pick);
            State.rewardsPicked.Add(pick);

            UpdateView();
        }

        private void OnOfferGoodClicked(GoodPickState pick)
        {
            State.goodsOptions.Remove(pick);
            State.goodsPicked.Add(pick);

            UpdateView();
        }

        private void OnPickedRewardClicked(ConditionPickState pick)
        {
            State.rewardsPicked.Remove(pick);
            State.effectsOptions.Add(pick);

            UpdateView();
        }

        private void OnPickedGoodClicked(GoodPickState pick)
        {
            State.goodsPicked.Remove(pick);
            State.goodsOptions.Add(pick);

            UpdateView();
        }

        private void UpdateCost()
        {
            // Worked example: base 10, bonus 4, picks costing 12. Base left is max(0, -2) = 0 and
            // bonus is 4 - 2 = 2. At a cost of 15 the bonus counter reads -1.
            int basePointsLeft = Mathf.Max(0, CalculateBasePointsLeft());
            int bonusPoints = GetBonusPreparationPoints() - CalculateBonusPointsUsed();

            basePointsCounter.text = basePointsLeft.ToString();
            // The base counter's colour also follows the bonus balance, which goes negative only
            // when spending exceeds both pools together.
            basePointsCounter.color = GetCounterColor(bonusPoints);
            bonusPointsCounter.text = bonusPoints.ToString();
            bonusPointsCounter.color = GetCounterColor(bonusPoints);
        }

        private Color GetCounterColor(int left)
        {
            return left < 0 ? Colors.LightRed : Colors.LightGreen;
        }

        private void UpdateConfirmButton()
        {
            confirmButton.CanInteract = ShouldConfirmBeInteractable();
        }

        #region Confirm Button

        private void TryToConfirm()
        {
            // Pending modifier rewards take priority: the click only requests their popup, and
            // embarking needs a later click.
            if (HasModifierRewardsToPick())
            {
                ShowModifierRewardsPopup();
                return;
            }
            Confirm().Forget();
        }

        private async UniTaskVoid Confirm()
        {
            // The prompt appears only when base points and options both remain. Otherwise the
            // callback runs at once; a negative answer leaves the screen open.
            if (!HasUnspentPointsLeft()
                || await GetDecisionPopup().Show(
                    GetText("MenuUI_BuildingsPick_ConfirmPrompt_Header"),
                    GetText("MenuUI_BuildingsPick_ConfirmPrompt_Description"))
            )
            {
                embarkCallback();
            }
        }

        #endregion

        #region Close Button

        /// <summary>
        /// Returns true when the screen may close. That is immediate if no base point is spent;
        /// otherwise it depends on the player's answer to the close prompt.
        /// </summary>
        public async UniTask<bool> TryHide()
        {
            return (!AnyPointSpent()
                    || await GetDecisionPopup().Show(
                        GetText("MenuUI_BuildingsPick_ClosePrompt_Header"),
                        GetText("MenuUI_BuildingsPick_ClosePrompt_Description")
                    )
            );
        }

        private bool AnyPointSpent()
        {
            // Any spending makes base left drop below the base total. For example, base 10 with
            // picks costing 3 gives 7 < 10; with a base of 0, spending 2 gives -2 < 0.
            return CalculateBasePointsLeft() < GetBasePreparationPoints();
        }

        #endregion

        private bool HasUnspentPointsLeft()
        {
            // Bonus points are ignored here. With the base pool used up, the prompt is skipped
            // even if bonus points remain.
            return CalculateBasePointsLeft() > 0 && SumOptionsLeft() > 0;
        }

        private bool CanAfford(int points)
        {
            return CalculateTotalPointsLeft() >= points;
        }

        private int SumOptionsLeft()
        {
            return State.effectsOptions.Count + State.goodsOptions.Count;
        }

        private bool ShouldConfirmBeInteractable()
        {
            // Confirm stays disabled during the tutorial, while spending exceeds base plus bonus,
            // or until a caravan is picked. Spending exactly both pools is allowed.
            return !TutorialService.IsActive()
                   && CalculateTotalPointsLeft() >= 0
                   && IsCaravanPicked();
        }

        private bool IsCaravanPicked()
        {
            return WorldBlackboardService.PickedCaravan.Value != null;
        }

        public int CalculatePointsUsed()
        {
            return State.buildingsPicked.Sum(b => b.cost)
                   + State.rewardsPicked.Sum(r => r.cost)
                   + State.goodsPicked.Sum(r => r.cost);
        }

        private bool HasModifierRewardsToPick()
        {
            return WorldStateService.Cycle.modifierRewardsToCollect > 0;
        }

        private void ShowModifierRewardsPopup()
        {
            WorldBlackboardService.ModifiersRewardsPopupRequested.OnNext(Unit.Default);
        }

        private int CalculateBasePointsLeft()
        {
            return GetBasePreparationPoints() - CalculatePointsUsed();
        }

        private int CalculateTotalPointsLeft()
        {
            return GetTotalPreparationPoints() - CalculatePointsUsed();
        }

        public int CalculateBonusPointsUsed()
        {
            // Only spending past the base pool counts. For example, with base 10, spending 12
            // gives 2, while spending 8 gives 0 rather than -2.
            return Mathf.Max(0, CalculatePointsUsed() - GetBasePreparationPoints());
        }

        private int GetTotalPreparationPoints()
        {
            return GetBasePreparationPoints() + GetBonusPreparationPoints();
        }

        private int GetBasePreparationPoints()
        {
            // The difficulty penalty is added to the perk points and the sum is floored at zero.
            // For example, 8 perk points and a penalty of -10 give 0.
            return Mathf.Max(0, MetaPerksService.GetBasePreparationPoints()
                                + WorldMapService.GetMinDifficultyFor(field).preparationPointsPenalty);
        }

        private int GetBonusPreparationPoints()
        {
            return WorldEmbarkService.GetBonusPreparationPoints();
        }

        private void SortState()
        {
            // Buildings sort in place by category order. Effects sort by effect type name, then
            // cost; goods sort by category order, then cost. The LINQ sorts build new lists that
            // replace the state's lists.
            State.buildingsOptions.Sort(CompereBuildings);
            State.effectsOptions = State.effectsOptions
                .OrderBy(e => Settings.GetEffect(e.name).GetType().Name)
                .ThenBy(e => e.cost)
                .ToList();
            State.goodsOptions = State.goodsOptions
                .OrderBy(g => Settings.GetGood(g.name).category.order)
                .ThenBy(g => g.cost)
                .ToList();
        }

        private int CompereBuildings(ConditionPickState x, ConditionPickState y)
        {
            return Settings.GetBuilding(x.name).category.order.CompareTo(Settings.GetBuilding(y.name).category.order);
        }

        private void RestoreState()
        {
            // Each picked list is appended back to its option list and then cleared, so every Show
            // begins with zero points spent.
            State.buildingsOptions.AddRange(State.buildingsPicked);
            State.buildingsPicked.Clear();

            State.effectsOptions.AddRange(State.rewardsPicked);
            State.rewardsPicked.Clear();

            State.goodsOptions.AddRange(State.goodsPicked);
            State.goodsPicked.Clear();
        }

        private bool CanPickMore()
        {
            // Strict less-than: with maxInOffer 5, picking is allowed while four or fewer are
            // picked, so the fifth pick fills the cap.
            return SumPickedAmount() < maxInOffer;
        }

        private int SumPickedAmount()
        {
            return State.buildingsPicked.Count + State.goodsPicked.Count + State.rewardsPicked.Count;
        }

        #region Callbacks

        private void OnPointerEnter()
        {
            TooltipsService
                .Get<PreparationPointsTooltip>()
                ?.Show(basePointsTooltipTrigger.GetRectTransform(), field, null);
        }

        private void OnPointerExit()
        {
            TooltipsService
                .Get<PreparationPointsTooltip>()
                ?.Hide(basePointsTooltipTrigger.GetRectTransform());
        }

        #endregion

        private void EditorSetUp()
        {
            this.EnsureComponent(confirmButton, out confirmButton, "Content/ConfirmButton");
            this.EnsureComponent(basePointsCounter, out basePointsCounter, "Content/Picked/PointsLeft");
            this.EnsureComponent(bonusPointsCounter, out bonusPointsCounter, "Content/Picked/BonusPointsLeft");
            this.EnsureComponent(basePointsTooltipTrigger, out basePointsTooltipTrigger, "Content/Picked/PointsLeft");
            // Offer and picked slots are looked up under shared parent paths, one path for offers
            // and one for picks, each holding both rewards and goods.
            this.EnsureArray(rewardOfferSlots, out rewardOfferSlots, "Content/Offer");
            this.EnsureArray(rewardPickedSlots, out rewardPickedSlots, "Content/Picked");
            this.EnsureArray(goodsOfferSlots, out goodsOfferSlots, "Content/Offer");
            this.EnsureArray(goodsPickedSlots, out goodsPickedSlots, "Content/Picked");
        }
    }
}
