/*
 * Tutorial contract with a reactive current phase and a separate persistent phase. It has methods
 * to progress, reset, skip or mark the intro done, and checks for whether a biome is the first,
 * second, third or fourth tutorial biome, or any of them.
 */
using Rendania.Model.Configs;
using Rendania.Tutorial.Model;
using Rendania.WorldMap;
using UniRx;

namespace Rendania.Services {
  public interface ITutorialService : IMetaService {
    ReactiveProperty<TutorialPhase> Phase { get; }
    ReactiveProperty<TutorialPhase> PersistentPhase { get; }
    bool IsMainFinished();
    bool IsActive();
    void Progress(TutorialPhase phase);
    void ResetTo(TutorialPhase phase);
    void MarkIntroCompleted();
    void ResetIntro();
    bool IsFirstTutorial(BiomeModel biome);
    bool IsSecondTutorial(BiomeModel biome);
    bool IsThirdTutorial(BiomeModel biome);
    bool IsFourthTutorial(BiomeModel biome);
    bool IsAnyTutorial(BiomeModel biome);
    bool WasEverFinished(TutorialGameConfig config);
    void SkipTutorial();
    void ResetTutorial();
  }
}
