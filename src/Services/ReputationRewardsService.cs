/*
 * Turns reputation gains into building-reward picks. Each whole reputation point whose index falls
 * inside a configured blueprint range earns one regular charge, and granted wild picks add more. A
 * new pick is generated only when none is pending, with regular charges served before wild ones.
 * Options are drawn from a weighted building set of the current range plus wildcards, all filtered
 * through BuildingConditionChecker. Progress lives in the shared ReputationRewardsState, where
 * lastGrantedReputationReward, wildPicksLeft and currentPick advance together through
 * SetRewardAsPicked, and the service also lowers the reputation penalty as reputation rises.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Orders;
using Rendania.Model.State;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using S = Rendania.Services.Serviceable;

namespace Rendania.Services {

public class ReputationRewardsService : GameService,
                                        IReputationRewardsService {

    /// <summary>
    /// Fires when the pick popup should open; RequestPopup raises it through
    /// S.ReputationRewardsService.
    /// </summary>
    public Subject<Unit>             PickPopupRequested { get; } = new();
    /// <summary>
    /// Count of outstanding regular plus wild charges for listeners; it changes only through
    /// UpdateWaitingRewards.
    /// </summary>
    public ReactiveProperty<int>     RewardsToCollect   { get; } = new(0);

    /// <summary>
    /// Every building-level CanBePicked overload below ends in this checker.
    /// </summary>
    private readonly BuildingConditionChecker buildingChecker = new();

    private ReputationRewardsState State => S.StateService.ReputationRewards;
    private BiomeBlueprintsConfig Config => S.BiomeService.Blueprints;
    private BiomeReputationConfig ReputationConfig => S.BiomeService.Reputation;

    protected override IService[] GetDependencies() => new IService[] { S.StateService, S.BiomeService, S.StorageService, S.EffectsService };

    /// <summary>
    /// The initial offset must be applied before subscribing, because a ReactiveProperty
    /// subscription receives the current reputation at once and may generate the first pick from
    /// it.
    /// </summary>
    protected override UniTask OnLoading() {
        PrepareInitialPoints();
        PrepareForReputationChanges();
        UpdateWaitingRewards();

        return base.OnLoading();
    }

    private void PrepareInitialPoints() {
        // The flag is kept in state, so the initial bonus is applied once per game state rather
        // than on every load.
        if (State.initialReputationPicksGranted) return;

        State.initialReputationPicksGranted = true;
        // Moving the counter back grants extra charges: with initialReputationRewards 2 and a
        // counter of 0 it becomes -2, so indices -1 and 0 count at zero reputation if a blueprint
        // range covers them.
        State.lastGrantedReputationReward   -= ReputationConfig.initialReputationRewards;
    }

    private void PrepareForReputationChanges() {
        S.ReputationService.Reputation
         .Subscribe(OnReputationChanged)
         .AddTo(destroyDisposables);
    }

    private void OnReputationChanged(float current) {
        // Reputation is floored to whole points, so 4.9 counts as 4 and an index is earned only
        // when its full point is reached.
        UpdateRegularReputationReward((int) current);
        UpdateReputationPenaltyLowering((int) current);
    }

    private void UpdateRegularReputationReward(int points) {
        // Only reputation above the last granted index can add charges, and an existing pick is
        // never replaced here.
        if (State.lastGrantedReputationReward >= points) return;

        UpdateWaitingRewards();

        if (State.currentPick == null)
            GenerateNewPick();
    }

    private void UpdateReputationPenaltyLowering(int points) {
        // Each whole point lowers the penalty once; the last handled point is stored separately
        // from the reward counter.
        if (State.lastGrantedPenaltyLowering >= points) return;

        // Example: last handled 3, points 5 and a rate of -0.5 give a difference of 2 and a
        // penalty change of -1.
        var difference = points - State.lastGrantedPenaltyLowering;
        State.lastGrantedPenaltyLowering = points;
        S.ReputationService.AddReputationPenalty(GetReputationPenaltyPerReputation() * difference,
                                                 ReputationChangeSource.Other,
                                                 false,
                                                 GetText(Texts.Effects.ReputationPenalty.ReputationReason));
    }

    private float GetReputationPenaltyPerReputation() {
        // Clamped to at most 0, so a positive config plus bonus never raises the penalty; it
        // yields a zero-amount call that only checks for loss.
        return Mathf.Min(0,
                         ReputationConfig.reputationPenaltyPerReputation +
                             S.StateService.Effects.bonusReputationPenaltyPerReputation);
    }

    private void GenerateNewPick() {
        if (DebugModes.Assertions)
            Assert.IsNull(State.currentPick);

        // Regular charges take priority over wild ones inside CreateNextPicks.
        State.currentPick = CreateNextPicks();

        // A charge with nothing to offer is consumed anyway, so it cannot block the charges after
        // it.
        if (State.currentPick == null || State.currentPick.options.Count == 0)
            SetRewardAsPicked();

        UpdateWaitingRewards();

        // Recurses until a pick with options exists or no charges remain; every recursing pass has
        // consumed one charge, which bounds the depth.
        if (State.currentPick == null && RewardsToCollect.Value > 0)
            GenerateNewPick();
    }

    private ReputationPickState CreateNextPicks() {
        if (CountRegularRewardsToCollect() > 0)
            return CreatePickWith(CreateRegularPicks(), false);

        if (State.wildPicksLeft > 0)
            return CreatePickWith(CreateWildPicks(new()), true);
        
        return null;
    }

    private List<ReputationReward> CreateRegularPicks() {
        var toReturn = new List<ReputationReward>();

        // Null when the next index lies outside every blueprint range, which leaves the option
        // list empty.
        var buildingSet = GetSetForNewRewards();
        if (buildingSet == null)
            return toReturn;

        // Base picks come first so the bonus wildcards can exclude their buildings by name.
        CreateBasePicks(toReturn, buildingSet);
        CreateBonusPicks(toReturn);

        return toReturn;
    }

    private void CreateBasePicks(List<ReputationReward> toReturn, BuildingsWeightedContainer set) {
        // A copy, so removing chosen buildings leaves the configured set untouched.
        var allPicks = set.buildings.ToList();

        // The bound is re-read each iteration. Example: base 3, forced wildcards 1 and bonus 1
        // give 2 base picks here and 2 wildcards later, 4 options in all; with bonus -1 the full
        // amount is max(1, 2) = 2, giving 1 base pick and max(1, 0) = 1 wildcard.
        for (var i = 0; i < GetBasePicksAmount(); i++) {
            var reward = GetNextReward(allPicks, set.Name);

            // When the set has nothing left, a wildcard fills the slot only if the config allows
            // it; otherwise the slot stays empty.
            if (reward == null && Config.useWildcardsToFill)
                reward = GetWildcardReward(toReturn);

            if (reward != null) {
                toReturn.Add(reward);
                // Removing by name keeps one building from appearing twice in a pick.
                allPicks.RemoveAll(b => b.building.Name == reward.building);
            }
        }
    }

    private void CreateBonusPicks(List<ReputationReward> toReturn) {
        for (var i = 0; i < GetWildcardsPicksAmount(); i++) {
            var reward = GetWildcardReward(toReturn);
            if (reward != null)
                toReturn.Add(reward);
        }
    }

    private BuildingsWeightedContainer GetSetForNewRewards() {
        ValidateCurrentRange();

        if (State.currentRange == Constants.Vector2IntNone)
            return null;

        // Looks the range up again by the next index; ValidateCurrentRange has just made it agree
        // with currentRange.
        var range = Config.blueprints.FirstOrDefault(s => s.range
                                                              .Contains(State.lastGrantedReputationReward + 1));
        var possibleSets =
            range.sets.Where(CanBePicked)
                 .ToArray();

        // Once every set in the range is used, the range starts over: all its sets become eligible
        // again, even previously picked ones, and the used list is cleared.
        if (possibleSets.Length == 0) {
            possibleSets = range.sets.ToArray();
            State.currentRangeUsedSets.Clear();
        }

        var toReturn = possibleSets.GetWeightedRandom();
        State.currentRangeUsedSets.Add(toReturn.Name);
        State.currentSet = toReturn.Name;

        return toReturn;
    }

    /// <summary>
    /// A set is skipped if already used in this range and, unless duplicates are allowed, if it was
    /// ever picked before.
    /// </summary>
    private bool CanBePicked(BuildingsWeightedContainer s) => !State.currentRangeUsedSets.Contains(s.Name)
                                                           && (Config.allowDuplicates || !State.pickedSets.Contains(s.Name));

    private void ValidateCurrentRange() {
        // The range is kept while the next index still falls in it; moving to another range, or to
        // none, resets the sets used in the range.
        if (State.currentRange != Constants.Vector2IntNone &&
            State.currentRange.Contains(State.lastGrantedReputationReward + 1))
            return;

        State.currentRange = GetRangeForNextRewards();
        State.currentRangeUsedSets.Clear();
    }

    private Vector2Int GetRangeForNextRewards() {
        var range = GetSetFor(State.lastGrantedReputationReward + 1);
        if (range == null)
            return Constants.Vector2IntNone;

        return range.range;
    }

    private BlueprintsRange GetSetFor(int index) =>
        Config.blueprints.FirstOrDefault(s => s.range.Contains(index));


    /// <summary>
    /// Never below 1, so even large negative bonuses leave one option.
    /// </summary>
    private int GetFullPicksAmount() => Mathf.Max(1, ReputationConfig.baseReputationRewardsPicks + GetBonusPicksAmount());
    private int GetBonusPicksAmount()    => S.StateService.Effects.bonusReputationRewardsOptions
                                          + S.MetaStateService.Perks.bonusReputationRewardsPicks;

    /// <summary>
    /// Positive bonuses become extra wildcards; negative ones cannot push this below the forced
    /// amount, so GetBasePicksAmount absorbs them instead.
    /// </summary>
    private int GetWildcardsPicksAmount() => Mathf.Max(Config.forcedWildcards, GetBonusPicksAmount() + Config.forcedWildcards);

    private int GetBasePicksAmount() => GetBonusPicksAmount() < 0
                                            ? GetFullPicksAmount() - Config.forcedWildcards
                                            : ReputationConfig.baseReputationRewardsPicks - Config.forcedWildcards;

    private ReputationReward GetWildcardReward(List<ReputationReward> current) {
        // Wildcards must pass the building checker and differ by name from every option in the
        // given list; rewards are labelled with the set name Wildcard.
        var possiblePicks =
            Config.wildcards.Where(CanBePicked)
                  .Where(bc => !current.Any(r => r.building == bc.building.Name))
                  .ToArray();
        if (possiblePicks.Length == 0)
            return null;

        return CreateReward(possiblePicks.GetWeightedRandom(), "Wildcard");

    }

    private ReputationReward GetNextReward(List<BuildingWeightedChance> allPicks, string set) {
        var possiblePicks =
            allPicks.Where(CanBePicked)
                    .ToArray();
        // Logs and returns null when no building left in the set passes the checker.
        if (possiblePicks.Count() == 0) {
            Log.Warning("Can't generate reputation rewards! All buildings unlocked buildings are already available!");
            return null;
        }

        return CreateReward(possiblePicks.GetWeightedRandom(), set);
    }

    private ReputationReward CreateReward(BuildingModel building, string set) => new ReputationReward {
        building = building.Name,
        set      = set
    };

    private bool CanBePicked(BuildingWeightedChance bc) => CanBePicked(bc.building);

    private bool CanBePicked(BuildingModel building) => buildingChecker.CanBePicked(building);

    public List<ReputationReward> GetCurrentPicks() {
        if (DebugModes.Assertions)
            Assert.IsNotNull(State.currentPick);

        return State.currentPick.options;
    }

    public void ValidateCurrentOptions() {
        var current = GetCurrentPicks();

        // Walks backwards over the stored option list and replaces invalid options in place; an
        // option stays as it is when no wildcard is available.
        for (var i = current.Count - 1; i >= 0; i--)
            if (!IsValidOption(current[i]))
                SwapOption(current[i], current);
    }

    private void SwapOption(ReputationReward pick, List<ReputationReward> current) {
        var wildcard = GetWildcardReward(current);
        if (wildcard == null)
            return;

        // Mutates the existing reward object, so its position in the list is kept.
        pick.building = wildcard.building;
        pick.set      = wildcard.set;
    }

    /// <summary>
    /// An option becomes invalid once its building fails the checker, for example after it joins
    /// the game's buildings.
    /// </summary>
    private bool IsValidOption(ReputationReward pick) => CanBePicked(S.Settings.GetBuilding(pick.building));

    private void UpdateWaitingRewards() => RewardsToCollect.Value = CountRewardsToCollect();
    private int  CountRewardsToCollect() => CountRegularRewardsToCollect() + State.wildPicksLeft;

    private int CountRegularRewardsToCollect() {
        var count = 0;
        // Counts indices from the one after the last granted up to floored reputation. Example:
        // last 4 and reputation 7.6 give indices 5, 6 and 7, each counted only if a blueprint
        // range contains it.
        for (var i = State.lastGrantedReputationReward + 1; i <= (int) S.ReputationService.Reputation.Value; i++) {
            if (HasRewardFor(i))
                count++;
        }

        return count;
    }

    public void RewardPicked(BuildingModel building) {
        // Analytics run first because SetRewardAsPicked clears currentPick, whose options the
        // event reports.
        SendPickAnalytics(building);

        SetRewardAsPicked();
        S.GameContentService.Unlock(building);
        UpdateWaitingRewards();


        if (RewardsToCollect.Value > 0)
            GenerateNewPick();
    }

    private void SendPickAnalytics(BuildingModel building) {
        if (S.TutorialService.IsAnyTutorial(S.Biome)) return;

        S.GameAnalyticsService.Buildings.SendReputationRewardPick(State.currentPick.options, building.Name);
    }

    private void SendRerollAnalytics() {
        if (S.TutorialService.IsAnyTutorial(S.Biome)) return;

        S.GameAnalyticsService.Buildings.SendReputationRewardReroll(State.currentPick.options,
                                                                    GetRerollPrice().amount);
    }

    private void SetRewardAsPicked() {
        // With no pick, the charge is consumed as a regular one.
        if (State.currentPick == null) {
            State.lastGrantedReputationReward++;
            return;
        }

        IncrementPick();

        // Recording the set here feeds the duplicate rule for sets.
        State.pickedSets.Add(State.currentSet);
        State.currentSet  = null;
        State.currentPick = null;
    }

    private void IncrementPick() {
        if (State.currentPick.isWild)
            State.wildPicksLeft--;
        else
            State.lastGrantedReputationReward++;
    }

    public bool HasRewardFor(int index) => GetSetFor(index) != null;

    public bool CanAffordReroll() => S.StorageService.GetStorage().IsAvailable(GetRerollPrice());

    public void Reroll() {
        // Analytics run first, so they report the options and price from before the reroll.
        SendRerollAnalytics();
        ExecuteReroll();
    }

    private void ExecuteReroll() {
        // Charged before currentRerolls rises, so the next reroll costs rerollCostIncrease more.
        S.StorageService.GetStorage().Remove(GetRerollPrice());

        // New options are wildcards excluding the previous ones, and the pick is flagged wild, so
        // taking it decrements wildPicksLeft in IncrementPick.
        State.currentPick = CreatePickWith(CreateWildPicks(State.currentPick.options), true);
        State.currentRerolls++;
    }

    private List<ReputationReward> CreateWildPicks(List<ReputationReward> toExclude) {
        var current = new List<ReputationReward>();

        for (var i = 0; i < GetFullPicksAmount(); i++) {
            // Each draw excludes both the options already drawn and the excluded list, so no
            // building repeats within the pick.
            var reward = GetWildcardReward(current.Concat(toExclude).ToList());
            if (reward != null)
                current.Add(reward);
        }

        // With no wildcard available, this falls back to regular set picks, which also selects and
        // records a set.
        if (current.Count <= 0)
            return CreateRegularPicks();

        return current;
    }

    /// <summary>
    /// Each pick, rerolls included, gets a fresh id from the Twitch service; CanPickOption passes
    /// the whole pick to the poll service.
    /// </summary>
    private ReputationPickState CreatePickWith(List<ReputationReward> options, bool isWild) => new ReputationPickState {
        options  = options,
        isWild   = isWild,
        id       = S.TwitchService.GetUniqueTwitchId()
    };

    /// <summary>
    /// Example: cost 10, effect bonus 0, increase 5 and 2 rerolls give 20; negative totals are
    /// clamped to 0.
    /// </summary>
    public Good GetRerollPrice() => new(Config.rerollCost.Name, Mathf.Max(0, GetRerollPriceAmount()));

    private int GetRerollPriceAmount() => Config.rerollCost.amount
                                        + S.StateService.Effects.reputationRewardRerollBonusCost
                                        + Config.rerollCostIncrease * State.currentRerolls;

    public void GrantWildPick() {
        State.wildPicksLeft++;
        // Before loading only the counter changes; once loaded, a pick is generated if none is
        // waiting.
        if (Loaded && State.currentPick == null)
            GenerateNewPick();

        UpdateWaitingRewards();
    }

    public void RemovePickCharge() {
        // The pending pick is discarded as if taken; without one, the regular counter advances
        // directly.
        if (Loaded && State.currentPick != null)
            DiscardCurrentPick();
        else
            State.lastGrantedReputationReward++;
    }

    private void DiscardCurrentPick() {
        SetRewardAsPicked();
        UpdateWaitingRewards();

        if (RewardsToCollect.Value > 0)
            GenerateNewPick();
    }

    /// <summary>
    /// True when any picked, uncompleted order with a model lists a building effect for this exact
    /// building model.
    /// </summary>
    public bool IsAnyOrderReward(BuildingModel model) =>
        S.OrdersService.Orders.Any(o => HasSameReward(o, model));

    private bool HasSameReward(OrderState state, BuildingModel model) {
        if (state.completed) return false;
        if (!state.picked) return false;
        if (state.model.IsNone()) return false;

        return S.Settings.GetOrder(state.model).GetRewards(state).Any(e => IsSameReward(e, model));
    }

    private bool IsSameReward(EffectModel effect, BuildingModel model) =>
        effect is Rendania.Model.Effects.BuildingEffectModel b && b.building == model;

    public bool CanPickOption(int index) {
        // Without an active poll every option may be picked.
        if (!S.TwitchPollService.IsPollSystemActive()) return true;

        return S.TwitchPollService.CanPick(State.currentPick, index);
    }

    public void RequestPopup() {
        if (S.EffectsService.GetWildcardPicksLeft() > 0)
            S.GameBlackboardService.WildcardPopupRequested.OnNext();
        else
            S.ReputationRewardsService.PickPopupRequested.OnNext();
    }

    public string DebugRolls(int rolls) {
        // Tallies how often each wildcard appears among offered options; only wildcard names are
        // keys.
        var map = Config.wildcards.ToDictionary(b => b.building.Name, b => 0);

        for (var i = 0; i < rolls; i++)
            ExecuteDebugRolls(map);

        return FormatMap(map);
    }

    private void ExecuteDebugRolls(Dictionary<string, int> map) {
        // Each run replaces the live reward state and sets Reputation.Value, which notifies
        // subscribers, OnReputationChanged included, when the value changes.
        S.StateService.State.reputationRewards = new ReputationRewardsState();
        State.lastGrantedReputationReward      = -ReputationConfig.initialReputationRewards;
        // Example: with 20 to win this sets 19.9, so floored reputation covers indices up to 19.
        S.ReputationService.Reputation.Value   = S.ReputationService.GetReputationToWin() - 0.1f;
        UpdateWaitingRewards();

        // Each iteration tallies and consumes the current pick, then generates the next while
        // charges remain.
        for (var i = 0; i < S.ReputationService.GetReputationToWin(); i++) {
            if (State.currentPick != null) {
                MapResult(map);
                SetRewardAsPicked();
            }

            if (RewardsToCollect.Value > 0)
                GenerateNewPick();
        }
    }

    private void MapResult(Dictionary<string, int> map) {
        foreach (var reward in State.currentPick.options) {
            map[reward.building]++;
        }
    }

    private string FormatMap(Dictionary<string, int> map) {
        var total  = map.Sum(m => m.Value);
        var result = new StringBuilder();

        // Lines run from least to most frequent; P4 prints the share as a percentage with four
        // decimals, so 3 of 400 shows as 0.7500 percent.
        foreach (var r in map.OrderBy(m => m.Value))
            result.AppendLine($"{r.Key} : {(float) r.Value / total:P4}");

        return result.ToString();
    }
}

}
