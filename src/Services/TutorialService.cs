/*
 * Tracks tutorial progress with two phases mirrored from MetaStateService's tutorial state into
 * reactive properties. The current phase can move back and forth. The persistent phase rises
 * through Progress only when the current phase passes it, while skip and reset set it outright,
 * and reward and completion checks read it. Each change writes the state first and the property
 * second. The service can also skip or reset the whole tutorial, granting missing rewards,
 * adjusting stats and clearing tutorial towns.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.Tutorial;
using Rendania.Tutorial.Model;
using Rendania.WorldMap;
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;

namespace Rendania.Services
{
  public class TutorialService : MetaService, ITutorialService
  {
    public ReactiveProperty<TutorialPhase> Phase { get; } = new ReactiveProperty<TutorialPhase>();
    public ReactiveProperty<TutorialPhase> PersistentPhase { get; } = new ReactiveProperty<TutorialPhase>();

    TutorialState State => MetaStateService.Tutorial;
    TutorialsConfig Config => Settings.tutorialsConfig;

    protected override IService[] GetDependencies() => new IService[] { MetaStateService, ClientPrefsService };

    /// <summary>
    /// Order matters: the debug override must write State before it is copied into the properties,
    /// and reward checks read PersistentPhase, so they come last.
    /// </summary>
    protected override UniTask OnLoading()
    {
      CheckForDebugTutorialPhase();
      SetUpTutorialPhase();
      EnsureTutorialRewards();

      return base.OnLoading();
    }

    void CheckForDebugTutorialPhase()
    {
      if (!IsDebugMode)
        return;

      if (Build.skipTutorial)
        return;

      // With a debug phase set, both phases are overwritten, so loading starts there regardless of
      // saved progress.
      if (Build.debugTutorialPhase == TutorialPhase.None)
        return;

      State.phase = Build.debugTutorialPhase;
      State.persistentPhase = Build.debugTutorialPhase;
    }

    void SetUpTutorialPhase()
    {
      Phase.Value = State.phase;
      PersistentPhase.Value = State.persistentPhase;
    }

    public bool IsActive()
    {
      // Five phase windows count as active. The second and third exclude World and Game
      // themselves, while the others include their start phase, and every upper bound is
      // exclusive.
      if (Phase.Value >= TutorialPhase.WorldStart && Phase.Value < TutorialPhase.WorldEnd)
        return true;

      if (Phase.Value > TutorialPhase.World && Phase.Value < TutorialPhase.GameEnd)
        return true;

      if (Phase.Value > TutorialPhase.Game && Phase.Value < TutorialPhase.ReportEnd)
        return true;

      if (Phase.Value >= TutorialPhase.WorldTut2Start && Phase.Value < TutorialPhase.Tut2End)
        return true;

      if (Phase.Value >= TutorialPhase.GameTut2Start && Phase.Value < TutorialPhase.Tut3End)
        return true;

      return false;
    }

    void EnsureTutorialRewards()
    {
      EnsureRewardsFor(TutorialPhase.Tut1End);
      EnsureRewardsFor(TutorialPhase.Tut2End);
      EnsureRewardsFor(TutorialPhase.Tut3End);
      EnsureRewardsFor(TutorialPhase.Tut4End);
    }

    void EnsureRewardsFor(TutorialPhase phase)
    {
      // Rewards apply only for phases already reached persistently, and a reward whose name is
      // already in activeRewards is skipped.
      if (PersistentPhase.Value >= phase)
        foreach (var reward in Settings.tutorialsConfig.GetConfigFor(phase).rewards)
          if (!MetaStateService.Rewards.activeRewards.Contains(reward.Name))
            reward.Consume();
    }

    public bool IsMainFinished() => PersistentPhase.Value >= TutorialPhase.ReportEnd;

    public void Progress(TutorialPhase phase)
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(phase > State.phase, $"Can't progress tutorial from {State.phase} to {phase}");

      State.phase = phase;
      Phase.Value = State.phase;
      // Replaying an earlier phase after ResetTo never lowers the persistent phase; it only rises
      // when the current phase overtakes it.
      if (State.phase > State.persistentPhase)
        ProgressPersistent();

      AnalyticsService.Funnel.TutorialPhase(phase);
      Log.Info($"[TUT] Progress to {phase}");
    }

    void ProgressPersistent()
    {
      State.persistentPhase = State.phase;
      PersistentPhase.Value = State.persistentPhase;
    }

    /// <summary>
    /// Direct change of the phase without permanent storage. For purposes of internal mechanics only.
    /// </summary>
    public void ResetTo(TutorialPhase phase)
    {
      // Only the current phase changes, and nothing is saved here.
      State.phase = phase;
      Phase.Value = State.phase;
      Log.Info($"[TUT] Reset to {phase}");
    }

    public void ResetIntro() => State.introCompleted = false;

    public void MarkIntroCompleted() => State.introCompleted = true;

    public bool IsFirstTutorial(BiomeModel biome) => biome == Config.tut1Config.biome;

    public bool IsSecondTutorial(BiomeModel biome) => biome == Config.tut2Config.biome;
    public bool IsThirdTutorial(BiomeModel biome) => biome == Config.tut3Config.biome;
    public bool IsFourthTutorial(BiomeModel biome) => biome == Config.tut4Config.biome;

    public bool IsAnyTutorial(BiomeModel biome)
    {
      if (DebugModes.Assertions)
        Assert.IsNotNull(biome, $"Tutorial check called too soon, biome is still null: ({biome})");

      return IsFirstTutorial(biome) || IsSecondTutorial(biome) || IsThirdTutorial(biome) || IsFourthTutorial(biome);
    }

    public void SkipTutorial()
    {
      // Analytics go first so they report the phase being skipped from.
      SendSkipAnalytics();
      ResetTo(TutorialPhase.WorldEnd);
      // Copies WorldEnd into the persistent phase so the following reward check sees the new
      // persistent phase.
      ProgressPersistent();
      MarkIntroCompleted();
      EnsureTutorialRewards();
      EnsureProperStats();
      ClearCurrentGame();
      // Saving last persists all of the changes above in one write.
      SaveMetaSave();
    }

    void ClearCurrentGame() => MetaStateService.Gameplay.hasActiveGame = false;

    void EnsureProperStats()
    {
      // A player with zero or one finished game is raised to two; higher counts are kept.
      if (GetFinishedGames() <= 1)
        MetaStateService.Stats.gamesFinished = 2;
    }

    void SaveMetaSave() => MetaStateService.SaveState();

    int GetFinishedGames() => MetaStateService.Stats.gamesFinished;

    void SendSkipAnalytics()
    {
      // A skip is reported only for players with at most two finished games.
      if (GetFinishedGames() > 2)
        return;

      AnalyticsService.Funnel.OnTutorialSkipped(Phase.Value);
    }

    public void ResetTutorial()
    {
      ResetState();
      // ResetState has just set the phase to None, so this also drops the persistent phase to
      // None. Nothing is saved here.
      ProgressPersistent();
      EnsureEmptyFields();
    }

    void ResetState()
    {
      TutorialService.ResetIntro();
      TutorialService.ResetTo(TutorialPhase.None);
    }

    void EnsureEmptyFields()
    {
      // Towns on the first two tutorial fields are removed so those fields are free again.
      if (WorldStateService.IsCity(Config.tut1Config.field))
        RemoveTown(Config.tut1Config.field);

      if (WorldStateService.IsCity(Config.tut2Config.field))
        RemoveTown(Config.tut2Config.field);
    }

    void RemoveTown(Vector3Int field)
    {
      WorldStateService.ClearCity(field);
    }

    public bool WasEverFinished(TutorialGameConfig config) => State.finishedTutorials.Contains(config.Name);
  }
}
