/*
 * Grants pending meta experience and rewards, then plays back the result as an animated popup. On
 * every frame the popup passes through WhenActive, it checks for pending grants, takes them out of
 * the pending state and applies them to the saved level state at once. Before applying, it keeps a
 * copy of the level state. The animation replays the gain from that copy, one level at a time,
 * showing each level's unlocks and rewards as the bar fills. A cancellation token links the delays
 * and tweens to Hide and OnDisable.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Meta;
using Rendania.Model.State;
using Rendania.View.HUD.Result;
using Rendania.View.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
  public class MetaRewardsPopup : Popup, IBackable
  {

    [Header("Anims")]
    [SerializeField] Ease barAnimEasing = Ease.InOutSine;
    [SerializeField] float barAnimTime = 1;
    [SerializeField] float slotsDelay = .5f;

    [SerializeField] Slider expBar;
    [SerializeField] TMP_Text levelText;
    [SerializeField] TMP_Text expText;
    [SerializeField] TMP_Text gainedExpText;
    [SerializeField] ProgressionSlot upgradesSlot;
    [SerializeField] Button closeButton;
    [SerializeField] List<MetaRewardSlot> rewardsSlots;

    /// <summary>
    /// A running slot index across the base rewards and every level's rewards, so later rewards use
    /// the slots after earlier ones.
    /// </summary>
    int shownRewards;
    /// <summary>
    /// A snapshot of the level state from before the grant. The animation advances it until it
    /// reaches SavedState.
    /// </summary>
    LevelState cachedState;
    CancellationTokenSource token = new CancellationTokenSource();

    LevelState SavedState => MetaStateService.Level;
    MetaConfig Config => IronmanService.MetaConfig;

    protected override void Start()
    {
      base.Start();

      StartButtons();

      CallWhenMetaControllerReady(PrepareForRequests);
    }

    void StartButtons()
    {
      closeButton.AddCallback(Hide);
    }

    void PrepareForRequests()
    {
      RXService.EveryUpdate()
        .WhenActive(this)
        .Subscribe(_ => CheckForRewards())
        .AddTo(this);
    }

    /// <summary>
    /// The pending experience is reduced only by the part that can still be used. Any excess above
    /// the last level stays in expToGrant, and the reward list is cleared.
    /// </summary>
    void CheckForRewards()
    {
      if (!AnyExpToGrant() && !AnyRewardsToGrant()) return;

      int exp = GetExpToGrant();

      List<MetaRewardModel> rewards = MetaStateService.Rewards.rewardsToGrant
        .Select(r => Settings.GetMetaReward(r))
        .ToList();

      MetaStateService.Rewards.expToGrant -= exp;
      MetaStateService.Rewards.rewardsToGrant.Clear();

      Show(exp, rewards);
    }

    bool AnyExpToGrant() => GetExpToGrant() > 0;
    bool AnyRewardsToGrant() => MetaStateService.Rewards.rewardsToGrant.Count > 0;

    /// <summary>
    /// Caps the pending experience at what is left before the last level. For example, at 40/100
    /// with two later level ceilings of 200 and 300, the cap is 60+200+300 = 560.
    /// </summary>
    int GetExpToGrant()
    {
      if (IsLastLevel(MetaStateService.Level)) return 0;

      return Mathf.Min(MetaStateService.Rewards.expToGrant, SumAllPossibleExpLeft());
    }

    /// <summary>
    /// The saved state is changed fully, through AddRecursiveExp and AddRewards, before the
    /// animation starts. The animation then works only from cachedState. CacheState must run first,
    /// or the replay would start from the new state.
    /// </summary>
    void Show(int exp, List<MetaRewardModel> rewards)
    {
      CacheState();

      ResetPopupState();

      SetGainedExpText(exp);

      AddRecursiveExp(exp);

      AddRewards(rewards);

      ShowState(cachedState);

      ShowProgress(exp, rewards).Forget();

      FireShowEvents();

      SwitchCloseButton(isOn: false);

      RegisterBack();

      AnimateShow();
    }

    void CacheState() => cachedState = SavedState.Copy();

    void ResetPopupState() => shownRewards = 0;

    void ShowState(LevelState state)
    {
      levelText.text = GetText("WorldUI_CapitalStructure_Level", state.level);
      expText.text = $"{state.exp}/{state.targetExp}";
      expText.SetActive(!IsLastLevel(state));
      expBar.maxValue = state.targetExp;
      expBar.value = state.exp;
    }

    void SetGainedExpText(int exp)
    {
      gainedExpText.text = !IsLastLevel(SavedState)
        ? GetText("GameUI_GameResult_GainedExp", $"+{exp}")
        : GetText("GameUI_GameResult_ProgressHeader_MaxLevel");
    }

    /// <summary>
    /// Fills the current level, levels up when it is full, and recurses with the remainder. For
    /// example, 150 exp at 40/100 puts 60 into this level, levels up to 0/next ceiling, then adds
    /// the remaining 90. It stops at the last level.
    /// </summary>
    void AddRecursiveExp(int exp)
    {
      if (exp == 0 || IsLastLevel(SavedState)) return;

      int missing = SavedState.targetExp - SavedState.exp;
      int pick = Mathf.Min(exp, missing);
      int leftOver = exp - pick;

      MetaStateService.Economy.currentCycleExp += pick;

      SavedState.exp += pick;

      CheckForLevelUp();

      AddRecursiveExp(leftOver);
    }

    void AddRewards(List<MetaRewardModel> rewards)
    {
      foreach (var r in rewards)
        r.Consume();
    }

    void CheckForLevelUp()
    {
      // An exact match is enough, because pick never lets exp go past targetExp.
      if (SavedState.exp == SavedState.targetExp)
      {
        LevelUp(GetLevelModel(SavedState.level), GetLevelModel(SavedState.level + 1));
      }
    }

    /// <summary>
    /// The new level is set up before the finished level's rewards are consumed. The rewards
    /// granted belong to the level just completed, not the new one.
    /// </summary>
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

      AnalyticsService.MetaEconomy.SendMetaLevelUp();
    }

    void GrantRewards(LevelModel toGrant)
    {
      foreach (var r in toGrant.rewards)
        r.Consume();
    }

    /// <summary>
    /// The level number is used directly as an index into Config.levels. The bounds check is an
    /// assertion only when DebugModes.Assertions is on.
    /// </summary>
    LevelModel GetLevelModel(int level)
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(level < Config.levels.Length, $"Can't find model for level {level}");

      return Config.levels[level];
    }

    protected override GameObject GetMainParent() => content.gameObject;

    /// <summary>
    /// The loop runs once for each level from the cached level to the saved level, inclusive.
    /// Gaining one level runs it twice: once to fill the old level and once to animate the new one
    /// up to the saved exp.
    /// </summary>
    async UniTask ShowProgress(int exp, List<MetaRewardModel> rewards)
    {
      ResetAllSlots();

      await ShowBaseRewards(exp, rewards);

      for (int i = cachedState.level; i <= SavedState.level; i++)
      {
        await ShowProgressFor();
      }
    }

    async UniTask ShowBaseRewards(int exp, List<MetaRewardModel> rewards)
    {
      await WaitForSlot();

      await ShowRewards(rewards);

      // Closing becomes possible after the base rewards, while the level animation may still be
      // running. Hide then cancels the rest through the token.
      SwitchCloseButton(isOn: true);
    }

    async UniTask ShowRewards(IList<MetaRewardModel> rewards)
    {
      foreach (var r in rewards)
      {
        this.GetOrCreate(rewardsSlots, shownRewards++).Show(r);
        await WaitForSlot();
      }

      // Hides every slot after the last reward shown so far, including slots left over from an
      // earlier showing.
      this.HideRest(rewardsSlots, shownRewards);
    }

    async UniTask ShowUnlocks()
    {
      upgradesSlot.Show();

      await WaitForSlot();
    }

    async UniTask WaitForSlot()
    {
      await Tasks.DelaySec(slotsDelay, token.Token, true);
    }

    async UniTask ShowProgressFor()
    {
      if (IsLastLevel(cachedState))
      {
        expText.SetActive(false);
        return;
      }

      // Levels the cached state has not yet caught up to are filled to their full targetExp. Only
      // the final level animates to the saved exp. For example, cached level 3 at 40/100 with
      // saved level 4 at 90 goes 40→100, and then 0→90.
      int animTargetExp = cachedState.level < SavedState.level ? cachedState.targetExp : SavedState.exp;

      await AnimateBar(cachedState.exp, animTargetExp, cachedState.targetExp);

      await UpdateCachedState(animTargetExp);
    }

    /// <summary>
    /// The tween is cancelled through the shared token, so Hide or OnDisable stop it partway.
    /// </summary>
    async UniTask AnimateBar(int fromExp, int toExp, int range)
    {
      expBar.maxValue = range;
      expBar.value = fromExp;

      await expBar.DOValue(toExp, barAnimTime)
        .SetEase(barAnimEasing)
        .OnUpdate(UpdateText)
        .AsyncWaitForCompletion()
        .AsUniTask()
        .AttachExternalCancellation(token.Token);
    }

    /// <summary>
    /// Rounded while the tween runs, so the text follows the bar's fractional value.
    /// </summary>
    void UpdateText() => expText.text = $"{Mathf.RoundToInt(expBar.value)}/{Mathf.RoundToInt(expBar.maxValue)}";

    async UniTask UpdateCachedState(int afterExp)
    {
      cachedState.exp = afterExp;

      await CheckForShowingLevelUp();
    }

    async UniTask CheckForShowingLevelUp()
    {
      // Only a fully filled cached level shows unlocks and rewards, and the last level never
      // levels up.
      if (cachedState.exp != cachedState.targetExp) return;
      if (IsLastLevel(cachedState)) return;

      await ShowRewardsFor();

      LevelUpCachedState();
    }

    void LevelUpCachedState()
    {
      cachedState.level++;
      cachedState.exp = 0;
      cachedState.targetExp = GetLevelModel(cachedState.level).expCeiling;

      levelText.text = GetText("WorldUI_CapitalStructure_Level", cachedState.level);
    }

    /// <summary>
    /// Reads the rewards of the level just filled, before LevelUpCachedState moves to the next one.
    /// </summary>
    async UniTask ShowRewardsFor()
    {
      await ShowUnlocks();

      await ShowRewards(GetLevelModel(cachedState.level).rewards);
    }

    void FireShowEvents()
    {
      BlackboardService.MetaRewardsPopupShown.OnNext(Unit.Default);
    }

    void FireClosedEvents()
    {
      BlackboardService.MetaRewardsPopupClosed.OnNext(Unit.Default);
    }

    void SwitchCloseButton(bool isOn)
    {
      closeButton.SetActive(isOn);
    }

    bool IsLastLevel(LevelState state) => MetaEconomyService.IsLastLevel(state);

    public override void Hide()
    {
      UnregisterBack();
      FireClosedEvents();
      CancelToken();
      base.Hide();
    }

    private void OnDisable()
    {
      CancelToken();
    }

    /// <summary>
    /// Cancels the pending delays and tweens, then swaps in a new source so a later Show gets a
    /// token that is not yet cancelled.
    /// </summary>
    void CancelToken()
    {
      token?.Cancel();
      token = new CancellationTokenSource();
    }

    void ResetAllSlots()
    {
      this.HideRest(rewardsSlots, 0);
      upgradesSlot.SetActive(false);
    }

    /// <summary>
    /// Adds what is missing in the current level to the full ceiling of every later level in
    /// Config.levels.
    /// </summary>
    int SumAllPossibleExpLeft()
    {
      int left = SavedState.targetExp - SavedState.exp;

      for (int i = SavedState.level + 1; i < Config.levels.Length; i++)
      {
        left += Config.levels[i].expCeiling;
      }

      return left;
    }

    void RegisterBack()
    {
      BackableService.Register(this);
    }

    void UnregisterBack()
    {
      BackableService.Unregister(this);
    }

    public void Back()
    {
      // IGNORED ON PURPOSE
    }

    protected override void EditorSetUp()
    {
      base.EditorSetUp();
      this.EnsureComponent(expBar, out expBar, "Content/ExpBar", 0);
      this.EnsureComponent(levelText, out levelText, "Content/LevelText", 0);
      this.EnsureComponent(gainedExpText, out gainedExpText, "Content/Level/GainedExp", 0);
      this.EnsureComponent(expText, out expText, "Content/ExpBar/Exp", 0);
      this.EnsureComponent(upgradesSlot, out upgradesSlot, "Content/Rewards/Upgrades", 0);
      this.EnsureComponent(closeButton, out closeButton, "Content/CloseButton", 0);
      this.EnsureArray(rewardsSlots, out rewardsSlots, null, 0);
    }
  }
}
