/*
 * Builds the end-of-game progression panel: it applies the game's rewards to the saved meta state
 * at once, then replays them as an animation. SetUp copies the saved level state first, so
 * cachedState keeps the starting level while SavedState receives experience, level-ups, rewards
 * and meta currency. ShowProgress then reveals completed goals, currencies, seal fragments and
 * tutorial rewards one slot at a time. It also animates the bar level by level, advancing
 * cachedState toward SavedState and pausing on each level-up popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Goals;
using Rendania.Model.Meta;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Services.UI;
using Rendania.WorldMap.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Rendania.View.HUD.Result
{
    public class GameProgressionPanel : GameMB
    {
        [SerializeField] Slider expBar;
        [SerializeField] TMP_Text levelText;
        [SerializeField] TMP_Text expText;
        [SerializeField] TMP_Text gainedExpText;
        [SerializeField] TMP_Text goalsHeader;
        [SerializeField] SealFragmentsSlot sealsSlot;
        [SerializeField] List<MetaRewardProgressionSlot> rewardsSlots;
        [SerializeField] List<GoalProgressionSlot> goalsSlots;
        [SerializeField] List<MetaCurrencySlot> metaCurrenciesSlots;
        [Header("Anims")]
        [SerializeField] Ease barAnimEasing = Ease.InOutSine;
        [SerializeField] float barAnimTime = 1f;
        [SerializeField] float slotsDelay = 0.5f;
        [Header("Settings")]
        [SerializeField] float withScoreXOffset = -245;

        readonly GameExpCalculator expCalculator = new();

        private LevelState cachedState;
        private List<string> completedGoals;
        private LevelState SavedState => MB.MetaStateService.Level;
        private MetaConfig Config => MB.IronmanService.MetaConfig;
        private bool HasWon => StateService.GameObjectives.hasWon;
        /// <summary>
        /// Counts the reward slots filled so far; it is the count passed to HideRest.
        /// </summary>
        private int shownRewards;

        /// <summary>
        /// Holds the total granted per currency name this game; it drives the currency slots.
        /// </summary>
        readonly Dictionary<string, int> gainedCurrency = new();

        public async UniTask SetUp()
        {
            // Returning here skips all of the granting below when the objectives are already
            // marked finished.
            if (AlreadyFinished()) return;
            await Tasks.Yield(GetDestroyToken());
            // This must run before AddAllExp, because the copy is where the animation starts and
            // SavedState is changed in place afterwards.
            CacheState();
            SetUpGoals();
            SetUpPosition();
            SetUpGoalsHeader();
            AddAllExp(CalculateExp());
            AddMetaCurrency();
            ShowState(cachedState);
            // Forget starts the reveal without awaiting it, so the panel activates while slots and
            // the bar are still animating.
            ShowProgress().Forget();
            SetActive(true);
        }

        void SetUpPosition()
        {
            RectTransform.anchoredPosition = new(ShouldShowScore() ? withScoreXOffset : 0, 0);
        }

        void SetUpGoals()
        {
            GameGoalsService.RecalculateGameGoals();
            completedGoals = GameGoalsService.GetUnshownCompletedGoals();
            GameGoalsService.MarkGoalsAsShown();
        }

        void SetUpGoalsHeader()
        {
            goalsHeader.text =
                MB.TutorialService.IsAnyTutorial(Biome)
                ? GetText("GameUI_GameResult_TutorialUnlocks")
                : GetText("GameUI_GameResult_Deeds");
        }

        void CacheState() { cachedState = SavedState.Copy(); }

        void ShowState(LevelState state)
        {
            levelText.text = GetText("WorldUI_CapitalStructure_Level", state.level);
            expText.text = $"{state.exp}/{state.targetExp}";
            expText.SetActive(!IsLastLevel(state));
            expBar.maxValue = state.targetExp;
            expBar.value = state.exp;
        }

        void AddAllExp(int exp)
        {
            // The text is set before any experience is added, so the max-level check uses the
            // starting level.
            SetGainedUpExpText(exp);
            AddRecursiveExp(exp);
        }

        void AddRecursiveExp(int exp)
        {
            // Stops on zero or at the last level; any experience still left at that point is not
            // added.
            if (exp == 0 || IsLastLevel(SavedState)) return;

            // Each step adds only the gap to the target, so exp never passes targetExp and
            // CheckForLevelUp can test for equality. Example: at 80 of 100 with 150 gained, the
            // first step adds 20 and levels up. The next step adds the new ceiling (say 100) and
            // levels up again, and the last step adds the remaining 30.
            var left = SavedState.targetExp - SavedState.exp;
            var toAdd = Mathf.Min(exp, left);
            var rest = exp - toAdd;
            // currentCycleExp grows only by the amount actually applied.
            MB.MetaStateService.Economy.currentCycleExp += toAdd;
            SavedState.exp += toAdd;
            CheckForLevelUp();
            AddRecursiveExp(rest);
        }

        void SetGainedUpExpText(int exp)
        {
            gainedExpText.text =
                !IsLastLevel(SavedState)
                    ? GetText("GameUI_GameResult_GainedExp", $"+{exp}")
                    : GetText("GameUI_GameResult_ProgressHeader_MaxLevel");
        }

        void CheckForLevelUp()
        {
            // Rewards come from the level just completed; the new target comes from the next
            // level's model.
            if (SavedState.exp == SavedState.targetExp)
                LevelUp(GetLevelModel(SavedState.level), GetLevelModel(SavedState.level + 1));
        }

        void LevelUp(LevelModel current, LevelModel nextLevel)
        {
            SetUpNewLevel(nextLevel);
            GrantRewards(current);
        }

        void SetUpNewLevel(LevelModel nextLevel)
        {
            SavedState.level++;
            SavedState.exp = 0;
            SavedState.targetExp = nextLevel.expCeiling;
            MB.AnalyticsService.MetaEconomy.SendMetaLevelUp();
        }

        void GrantRewards(LevelModel toGrant)
        {
            foreach (var reward in toGrant.rewards)
                reward.Consume();
        }

        bool IsLastLevel(LevelState state) { return MB.MetaEconomyService.IsLastLevel(state); }

        LevelModel GetLevelModel(int level)
        {
            // Levels index Config.levels directly; the range check runs only with
            // DebugModes.Assertions.
            if (DebugModes.Assertions)
                Assert.IsTrue(level < Config.levels.Length, $"Can't find model for level {level}");
            return Config.levels[level];
        }

        int CalculateExp() { return expCalculator.CalculateFullExp(); }

        void AddMetaCurrency()
        {
            AddCurrencyForFields();
            AddStoredMetaCurrency();
        }

        void AddCurrencyForFields()
        {
            foreach (var currency in StateService.Conditions.rewards)
                AddCurency(currency * GetMetaCurrencyMultiplayer());
        }

        void AddStoredMetaCurrency()
        {
            foreach (var currency in MB.Settings.metaCurrencies)
            {
                // Currencies with no positive stored amount are skipped.
                if (StorageService.GetStorage().GetAmount(currency.good.Name) <= 0) continue;
                AddCurency(new(currency.Name, StorageService.GetStorage().GetAmount(currency.good.Name)));
            }
        }

        float GetMetaCurrencyMultiplayer()
        {
            // Example: on a loss with 6 of the 12 reputation needed, field rewards are halved; a
            // win gives the full amount.
            return HasWon ? 1 : ReputationService.Reputation.Value / ReputationService.GetReputationToWin();
        }

        void AddCurency(MetaCurrency currency)
        {
            MB.MetaEconomyService.Add(currency);
            // A name's entry is created at zero the first time it is seen, so repeated grants
            // accumulate.
            if (!gainedCurrency.ContainsKey(currency.name)) gainedCurrency.Add(currency.name, 0);
            gainedCurrency[currency.name] += currency.amount;
        }

        async UniTask ShowProgress()
        {
            await ShowBaseRewards();
            // Runs once per level from the cached level to the saved level; i is unused, and each
            // pass advances cachedState. Example: going from level 2 to 4, two passes fill levels
            // 2 and 3 to their targets with a level-up each, then level 4 fills up to the saved
            // exp.
            for (var i = cachedState.level; i <= SavedState.level; i++)
                await ShowProgressFor();
        }

        async UniTask ShowBaseRewards()
        {
            // There is an initial pause, then each category in turn, with each slot followed by
            // its own delay.
            await WaitForSlot();
            await ShowCompletedGoals();
            await ShowCurrenciesSlots();
            await ShowSealsSlot();
            await ShowTutorialRewards();
        }

        async UniTask ShowCompletedGoals()
        {
            if (completedGoals.Count == 0) return;
            var index = 0;
            foreach (var goal in completedGoals)
            {
                GetOrCreate(goalsSlots, index++).Show(MB.Settings.GetGoal(goal));
                await WaitForSlot();
            }
        }

        async UniTask ShowCurrenciesSlots()
        {
            var index = 0;
            foreach (var currency in gainedCurrency)
            {
                // Entries whose total is not positive get no slot.
                if (currency.Value <= 0) continue;
                GetOrCreate(metaCurrenciesSlots, index++).SetUp(new(currency), true);
                PlayMetaRewardSound();
                await WaitForSlot();
            }
            HideRest(metaCurrenciesSlots, index);
        }

        async UniTask ShowSealsSlot()
        {
            if (CalculateGainedSealFragments() <= 0)
            {
                sealsSlot.SetActive(false);
                return;
            }
            sealsSlot.SetUp(CalculateGainedSealFragments());
            sealsSlot.SetAsLast();
            PlayMetaRewardSound();
            await WaitForSlot();
        }

        int CalculateGainedSealFragments()
        {
            // Seal fragments come only from won games that are neither custom nor challenge, in
            // the difficulty's fixed amount.
            if (ConditionsService.IsCustomGame() || ConditionsService.IsChallange()) return 0;
            if (!HasWon) return 0;
            return BiomeService.Difficulty.sealFramentsForWin;
        }

        async UniTask WaitForSlot() { await Tasks.DelaySec(slotsDelay, GetDestroyToken()); }

        async UniTask ShowProgressFor()
        {
            // Once the cached state is at the last level, the bar stops and the experience text is
            // hidden.
            if (IsLastLevel(cachedState))
            {
                expText.SetActive(false);
                return;
            }
            // Levels below the saved level animate to their full target; the saved level animates
            // to the saved exp.
            var animTargetExp = cachedState.level < SavedState.level ? cachedState.targetExp : SavedState.exp;
            await AnimateBar(cachedState.exp, animTargetExp, cachedState.targetExp);
            await UpdateCachedState(animTargetExp);
        }

        async UniTask AnimateBar(int fromExp, int toExp, int range)
        {
            expBar.maxValue = range;
            expBar.value = fromExp;
            // UpdateText runs on every tween update, so the numbers follow the bar; the destroy
            // token ends the wait if the panel is destroyed.
            await expBar.DOValue(toExp, barAnimTime)
                .SetEase(barAnimEasing)
                .OnUpdate(UpdateText)
                .AsyncWaitForCompletion().AsUniTask().AttachExternalCancellation(GetDestroyToken());
        }

        void UpdateText() { expText.text = $"{Mathf.RoundToInt(expBar.value)}/{Mathf.RoundToInt(expBar.maxValue)}"; }

        async UniTask UpdateCachedState(int afterExp)
        {
            cachedState.exp = afterExp;
            await CheckForShowingLevelUp();
        }

        async UniTask CheckForShowingLevelUp()
        {
            if (cachedState.exp != cachedState.targetExp || IsLastLevel(cachedState))
                return;
            LevelUpCachedState();
            // The next level's animation waits until the level-up popup request completes.
            await ShowRewardsFor(cachedState.level);
        }

        void LevelUpCachedState()
        {
            cachedState.level++;
            cachedState.exp = 0;
            // Mirrors SetUpNewLevel on the cached copy and also updates the level text; rewards
            // were already granted in AddRecursiveExp.
            cachedState.targetExp = GetLevelModel(cachedState.level).expCeiling;
            levelText.text = GetText("WorldUI_CapitalStructure_Level", cachedState.level);
        }

        async UniTask ShowTutorialRewards()
        {
            foreach (var reward in GetTutorialRewards())
            {
                GetOrCreate(rewardsSlots, shownRewards++).Show(reward);
                await WaitForSlot();
            }
            HideRest(rewardsSlots, shownRewards);
        }

        IEnumerable<MetaRewardModel> GetTutorialRewards()
        {
            // Only a tutorial biome yields rewards, and only those flagged displayInResult.
            return MB.TutorialService.IsAnyTutorial(Biome)
                ? MB.Settings.tutorialsConfig.GetConfigFor(Biome).rewards.Where(r => r.displayInResult)
                : Enumerable.Empty<MetaRewardModel>();
        }

        async UniTask ShowRewardsFor(int level)
        {
            await ShowLevelUp(level);
        }

        bool AlreadyFinished() { return StateService.GameObjectives.finished; }

        async UniTask ShowLevelUp(int level)
        {
            var request = new LevelUpPopupRequest(level, new());
            MB.BlackboardService.LevelUpPopupRequested.OnNext(request);
            PlayLevelUpSound();
            // Awaiting request.task holds the progress animation until whoever handles
            // LevelUpPopupRequested completes it.
            await request.task.Task;
        }

        bool ShouldShowScore() { return !MB.TutorialService.IsAnyTutorial(Biome); }

        void PlayLevelUpSound() { MB.SoundsManager.PlaySoundEffect(MB.Sounds.LevelGranted); }

        void PlayMetaRewardSound() { MB.SoundsManager.PlaySoundEffect(MB.Sounds.MetaCurrencyGranted); }

        void EditorSetUp()
        {
            this.EnsureComponent(expBar, out expBar, "ExpBar");
            this.EnsureComponent(levelText, out levelText, "LevelText");
            this.EnsureComponent(expText, out expText, "ExpBar/Exp");
            this.EnsureComponent(sealsSlot, out sealsSlot, "Rewards/Slots/SealsSlot");
            this.EnsureArray(metaCurrenciesSlots, out metaCurrenciesSlots);
            this.EnsureArray(goalsSlots, out goalsSlots, "Goals");
            this.EnsureArray(rewardsSlots, out rewardsSlots, "Goals");
            // All slots start hidden, so only the slots filled at runtime appear.
            foreach (var slot in metaCurrenciesSlots)
                slot.SetActive(false);
            foreach (var slot in rewardsSlots)
                slot.SetActive(false);
            foreach (var slot in goalsSlots)
                slot.SetActive(false);
            sealsSlot.SetActive(false);
        }
    }
}
