/*
 * Starts the tutorial games when the world loads: the first one if none has run, the second one
 * after the first has ended. A half-finished tutorial is only logged. Starting a tutorial game
 * resets the tutorial phase, builds its game conditions, requests a new save, and loads either the
 * intro or the game scene behind a loading screen. It declares the world map service as a
 * dependency.
 */
using System;
using Cysharp.Threading.Tasks;
using UniRx;
using Rendania.Model;
using Rendania.WorldMap;
using Rendania.Model.Configs;
using Rendania.Tutorial.Model;

namespace Rendania.Services.World
{
    public class WorldTutorialService : Service, IWorldTutorialService
    {
        TutorialPhase PersistentPhase => Serviceable.TutorialService.PersistentPhase.Value;
        TutorialsConfig Config => Serviceable.Settings.tutorialsConfig;

        protected override IService[] GetDependencies()
        {
            return new IService[] {
                Serviceable.WorldServices.WorldMapService
            };
        }

        protected override async UniTask OnLoading()
        {
            CheckForTutorialGame();
            await Tasks.Yield(DestroyToken);
        }

        void CheckForTutorialGame()
        {
            // Any phase at or past EndOfMetaIntro counts as done, which relies on the enum's
            // ordering.
            if (AreTutorialGamesFinished())
                return;

            switch (PersistentPhase) {
                case TutorialPhase.None:
                    StartFirstTutorialGame();
                    break;
                case TutorialPhase.Tut1End:
                    StartSecondTutorialGame();
                    break;
                default:
                    // Phases between the two start points cannot be resumed, so nothing is
                    // started.
                    Log.Error($"Tutorial half-finished in {PersistentPhase}. Ignoring!");
                    break;
            }
        }

        bool AreTutorialGamesFinished() => PersistentPhase >= TutorialPhase.EndOfMetaIntro;

        void StartFirstTutorialGame() => StartTutorial(Config.tut1Config);

        void StartSecondTutorialGame() => StartTutorial(Config.tut2Config);

        public void StartTutorial(TutorialGameConfig gameConfig)
        {
            // The steps run in this order: phase reset, then conditions, then starting the game.
            ResetToStart(gameConfig);
            PrepareConditions(gameConfig);
            StartGame();
        }

        void ResetToStart(TutorialGameConfig gameConfig)
            => Serviceable.TutorialService.ResetTo(Config.GetStartPhaseFor(gameConfig));

        void PrepareConditions(TutorialGameConfig gameConfig)
            => new TutorialGameConditionsCreator().CreateConditions(gameConfig);

        void StartGame()
        {
            Serviceable.Controller.ShowLoadingScreen(this);
            Serviceable.GameSaveService.RequestNewGame();
            // The scene load is fired without awaiting, so the loading screen is released on a
            // one-second timer instead of on load completion.
            LoadNextScene();
            ReleaseLoadingScreen();
        }

        void ReleaseLoadingScreen()
            => Serviceable.RXService.Timer(1f, true).Subscribe(_ => Serviceable.Controller.HideLoadingScreen(this));

        void LoadNextScene()
        {
            if (ShouldLoadIntro()) {
                // The intro is marked completed before it loads, so a later start goes straight to
                // the game.
                Serviceable.TutorialService.MarkIntroCompleted();
                Serviceable.Controller.LoadIntro().Forget();
            }
            else
                Serviceable.Controller.LoadGame().Forget();
        }

        bool ShouldLoadIntro()
        {
            // The build's skip flag overrides the saved intro state.
            if (Serviceable.Build.skipIntro)
                return false;
            return !Serviceable.MetaStateService.Tutorial.introCompleted;
        }
    }
}
