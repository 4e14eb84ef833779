using System;
using System.Collections.Generic;
using System.IO;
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
        }

        public void Dispose() => Directory.Delete(Folder, true);
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
