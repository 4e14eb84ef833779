using System;
using System.Collections.Generic;
using System.IO;
using Cysharp.Threading.Tasks;
using Rendania.Controller;
using Rendania.Tutorial.Model;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rendania.Tests
{
    /// <summary>
    /// The game started in this process as host/ starts it, up to the loaded world map, and left running:
    /// the engine is one per process, so every test that runs the game's code on it is in this collection.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public readonly List<string> Errors = new();
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-game-").FullName;

        public GameFixture()
        {
            Application.persistentDataPath = Folder;
            Application.logMessageReceived += (text, stack, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) Errors.Add(text);
            };
            var code = Host.Program.Load(Errors);
            if (code != 0) throw new InvalidOperationException("The game did not start: " + string.Join("\n", Errors));
            Host.Program.Play("click NewGameButton");
            TheWorldMap.Ensure();
        }

        public void Dispose() => Directory.Delete(Folder, true);
    }

    /// <summary>
    /// A new profile's world map starts the first tutorial game, which leaves for the intro scene (4); the tests go on
    /// from the world map loaded again with the tutorial games done.
    /// </summary>
    static class TheWorldMap
    {
        public static void Ensure()
        {
            var tutorial = MetaController.Instance.MetaServices.TutorialService;
            if (tutorial.PersistentPhase.Value >= TutorialPhase.EndOfMetaIntro && WorldController.Instance?.WorldServices?.Loaded == true) return;
            var until = Time.unscaledTime + 5;
            Engine.RunUntil(() => WorldController.Instance == null || Time.unscaledTime > until, 10_000_000);
            MetaController.Instance.MetaServices.MetaStateService.Tutorial.persistentPhase = TutorialPhase.EndOfMetaIntro;
            tutorial.PersistentPhase.Value = TutorialPhase.EndOfMetaIntro;
            if (WorldController.Instance == null) MainController.Instance.LoadWorldMap().Forget();
            Assert.True(Engine.RunUntil(() => WorldController.Instance?.WorldServices?.Loaded == true, 10_000_000), "The world map did not load again");
            Host.Program.Settle();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
