/*
 * Loads JSON save files and turns a failed read into a player decision. A null result or an
 * exception publishes a SaveCorruptionTask on CorruptionTask, then waits until something completes
 * its completion source. The chosen decision either loads the backup file, or deletes the save and
 * returns default, which ProfilesService answers with a new manifest.
 */
using System;
using System.IO;
using Cysharp.Threading.Tasks;
using Rendania.Model.SaveSupport;
using UniRx;

namespace Rendania.Services {
    public class SavesIOService : Service, ISavesIOService {
        public async UniTask<T> Get<T>(string path, string fileDisplayNameKey) {
            try {
                var content = JsonIO.GetFromFile<T>(path, 3);
                return content ?? await HandleCorruptionTask<T>(CreateSaveCorruptionTask(path, fileDisplayNameKey));
            } catch (Exception e) {
                UnityEngine.Debug.LogException(e);
                return await HandleCorruptionTask<T>(CreateSaveCorruptionTask(path, fileDisplayNameKey));
            }
        }

        SaveCorruptionTask CreateSaveCorruptionTask(string path, string fileDisplayNameKey) =>
            new SaveCorruptionTask() {
                filePath = path,
                fileDisplayNameKey = fileDisplayNameKey,
                backupExist = JsonIO.BackupExist(path),
                backupDate = JsonIO.GetBackupDate(path),
                completionSource = new(),
            };

        async UniTask<T> HandleCorruptionTask<T>(SaveCorruptionTask task) {
            await WaitForDecision(task);
            // Any decision other than Backup or Delete throws NotImplementedException.
            return task.decision switch {
                SaveCorruptionDecision.Backup => LoadBackup<T>(task),
                SaveCorruptionDecision.Delete => Delete<T>(task),
                _ => throw new NotImplementedException(task.decision.ToString()),
            };
        }

        async UniTask WaitForDecision(SaveCorruptionTask task) {
            CorruptionTask.Value = task;
            await task.completionSource.Task;
            // The property is reset after completion so that no task is left pending on it.
            CorruptionTask.Value = null;
        }

        T LoadBackup<T>(SaveCorruptionTask task) {
            return JsonIO.GetFromBackupFile<T>(task.filePath);
        }

        /// <summary>
        /// Returning default lets callers rebuild fresh data, as ProfilesService.LoadManifest does
        /// with its null fallback.
        /// </summary>
        T Delete<T>(SaveCorruptionTask task) {
            File.Delete(task.filePath);
            return default;
        }

        public ReactiveProperty<SaveCorruptionTask> CorruptionTask { get; } = new();

    }

}
