/*
 * Gives debug builds quick save and load of the whole game state through keys. On loading it reads
 * a JSON manifest of earlier saves, or starts with an empty one if the file is missing. Only after
 * that does it subscribe a per-frame input check, so the shared manifest is never null when a key
 * is handled. The save key writes the current state to a new timestamped file, puts its entry
 * first in the manifest and rewrites the manifest. Ten load keys map to manifest indices 0 to 9
 * and hand the stored state to the game save service before starting a game load.
 */
using System.Collections.Generic;
using System.IO;
using Cysharp.Threading.Tasks;
using Rendania.Model.State;
using Rendania.Services.Meta;

namespace Rendania.Services.DevSaves
{
    /// <summary>
    /// Lists the saves newest first, because new entries are inserted at index 0. It is serialized
    /// as-is to the manifest file.
    /// </summary>
    public class DevSavesManifest
    {
        public List<DevSave> saves = new();
    }

    public class DevSave
    {
        /// <summary>
        /// Holds only the file name; GetSavePath joins it with the profile folder and BasePath.
        /// </summary>
        public string name;
        /// <summary>
        /// Taken from TimeService.Time, while the file name uses TimeService.UtcNow; no lookup here
        /// reads this field.
        /// </summary>
        public long timeStamp;
    }

    public class DevSavesService : Service, IDevSavesService
    {
        private const string BasePath = "DevSaves";
        /// <summary>
        /// Lies inside BasePath, so the CreateDirectory call in SaveToFile also covers the
        /// manifest's folder.
        /// </summary>
        private const string ManifestPath = "DevSaves/Manifest.json";
        private DevSavesManifest manifest;

        protected override async UniTask OnLoading()
        {
            // Awaited before PrepareForInput so that CheckForInput can never run against a null
            // manifest.
            manifest = await LoadManifest();

            PrepareForInput();
        }

        private async UniTask<DevSavesManifest> LoadManifest()
        {
            // With no manifest file, an empty manifest is used and the first dev save creates the
            // file.
            if (File.Exists(GetManifestPath()))
                return await LoadManifestFromFile();

            return new DevSavesManifest();
        }

        private async UniTask<DevSavesManifest> LoadManifestFromFile()
        {
            var json = await GetFromFile(GetManifestPath());
            return JSON.FromJson<DevSavesManifest>(json);
        }

        private void PrepareForInput()
        {
            // Runs CheckForInput once per update; the subscription is not kept or disposed here.
            RXService.EveryUpdate().Subscribe(CheckForInput);
        }

        private void CheckForInput()
        {
            // Each key is checked on its own, so several keys triggered in the same frame each run
            // their action in this order.
            if (InputService.WasTriggered(InputConfig.DevSave))
                DevSave();

            // DevLoad1 to DevLoad10 map to indices 0 to 9; since saves are inserted at 0, DevLoad1
            // always loads the newest save.
            if (InputService.WasTriggered(InputConfig.DevLoad1))
                DevLoad(0);

            if (InputService.WasTriggered(InputConfig.DevLoad2))
                DevLoad(1);

            if (InputService.WasTriggered(InputConfig.DevLoad3))
                DevLoad(2);

            if (InputService.WasTriggered(InputConfig.DevLoad4))
                DevLoad(3);

            if (InputService.WasTriggered(InputConfig.DevLoad5))
                DevLoad(4);

            if (InputService.WasTriggered(InputConfig.DevLoad6))
                DevLoad(5);

            if (InputService.WasTriggered(InputConfig.DevLoad7))
                DevLoad(6);

            if (InputService.WasTriggered(InputConfig.DevLoad8))
                DevLoad(7);

            if (InputService.WasTriggered(InputConfig.DevLoad9))
                DevLoad(8);

            if (InputService.WasTriggered(InputConfig.DevLoad10))
                DevLoad(9);
        }

        private void DevSave()
        {
            // Saving needs a running game, because the snapshot is StateService.State.
            if (!IsGameActive)
            {
                Log.Info("[DVS] Can't save right now. Game is not ready.");
                return;
            }

            // Fire-and-forget: the input handler returns at once and does not observe the save's
            // completion.
            DevSaveAsync().Forget();
        }

        private async UniTask DevSaveAsync()
        {
            // Marks saving as in progress for the game save service until both files have been
            // written.
            GameSaveService.IsSaving.Value = true;

            // The game file is written first because SaveGameSave also adds its entry to the
            // manifest; the manifest written next then lists the new file.
            await SaveGameSave();
            await SaveManifest();

            GameSaveService.IsSaving.Value = false;
        }

        private async UniTask SaveGameSave()
        {
            // Yields once, cancellable through the controller's token, before the state is
            // snapshotted.
            await Tasks.Yield(Controller.GetToken());

            var entry = CreateNewSaveEntry();
            // Shifts older entries down by one. With saves [A, B], a new save C gives [C, A, B],
            // so DevLoad2 now loads A.
            manifest.saves.Insert(0, entry);

            await SaveToFile(JSON.ToJson(StateService.State), GetSavePath(entry.name));
        }

        private async UniTask SaveManifest()
        {
            await SaveToFile(JSON.ToJson(manifest), GetManifestPath());
        }

        private void DevLoad(int index)
        {
            // The count check comes first and || short-circuits, so GetSavePath(index) never
            // indexes past the list. An entry whose file is gone is also reported as missing.
            if (index >= manifest.saves.Count || !File.Exists(GetSavePath(index)))
            {
                Log.Info($"[DVS] Loading {index} failed. No save with that index exist!");
                return;
            }

            Log.Info($"[DVS] Loading save {index}");
            DevLoadAsync(index).Forget();
        }

        private async UniTask DevLoadAsync(int index)
        {
            var json = await GetFromFile(GetSavePath(index));

            // The order is inject the parsed state, request loading, then start the load, so the
            // load finds the injected save already in place.
            GameSaveService.InjectSave(JSON.FromJson<GameState>(json));
            GameSaveService.RequestLoading();
            Controller.LoadGame().Forget();
        }

        private DevSave CreateNewSaveEntry() =>
            new()
            {
                name = $"DevSave_{TimeService.UtcNow:MMddTHHmmss}.json",
                timeStamp = TimeService.Time,
            };

        private string GetManifestPath() => Path.Combine(ProfilesService.GetDefaultFolderPath(), ManifestPath);

        /// <summary>
        /// Reads the name from the manifest, so the caller must already have checked that index is
        /// in range.
        /// </summary>
        private string GetSavePath(int index) => GetSavePath(manifest.saves[index].name);

        private string GetSavePath(string entryName) =>
            Path.Combine(ProfilesService.GetDefaultFolderPath(), BasePath, entryName);

        private async UniTask SaveToFile(string json, string path)
        {
            // Creates the DevSaves folder when it is missing and does nothing when it exists, so
            // the first write has a folder to go into.
            Directory.CreateDirectory(Path.Combine(ProfilesService.GetDefaultFolderPath(), BasePath));

            // StreamWriter(path) replaces any existing file; the writer is disposed when the
            // method ends, after the write completes.
            using var sw = new StreamWriter(path);
            await sw.WriteAsync(json);
        }

        private async UniTask<string> GetFromFile(string path)
        {
            using var sw = new StreamReader(path);
            return await sw.ReadToEndAsync();
        }
    }
}
