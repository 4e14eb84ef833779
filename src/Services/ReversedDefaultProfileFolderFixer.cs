/*
 * Moves save files out of the DefaultProfile subfolder back up to the persistent data root, for
 * builds that keep the default profile at the root. Only top-level files ending in .save are
 * moved, and then the subfolder is deleted. If the subfolder does not exist, nothing happens.
 */
using System.IO;

namespace Rendania.Services {
    public class ReversedDefaultProfileFolderFixer : Serviceable {
        private const string savesExtension = ".save";
        
        public void Fix() {
            if (!Directory.Exists(GetDefaultFolderPath())) {
                return;
            }
            Log.Info($"[SAVE] Performing saves migration FROM default folder.");
            MoveSaveFiles();
            RemoveDefaultDirectory();
            Log.Info($"[SAVE] Saves migration FROM default folder completed.");
        }

        void RemoveDefaultDirectory() {
            try {
                // This delete is not recursive, so it throws if anything besides the moved saves
                // is left. The exception is caught and only logged, and the folder stays in place.
                Directory.Delete(GetDefaultFolderPath());
            } catch (System.Exception e) {
                Log.Warning("[SAVE] Failed to remove folder " + GetDefaultFolderPath() + ": " + e.Message + ")");
            }
        }

        void MoveSaveFiles() {
            var savesPathes = Directory.GetFiles(GetDefaultFolderPath(), $"*{savesExtension}");
            foreach (var savePath in savesPathes) {
                MoveFile(new FileInfo(savePath));
            }
        }

        void MoveFile(FileInfo file) {
            Log.Info($"[SAVE] Moving {file.FullName} to {GetDestinationFor(file)}");
            // MoveTo throws when a file with the same name already exists at the root. That
            // exception leaves this fixer and is caught in SavesStructureFixer, so the remaining
            // files are not moved.
            file.MoveTo(GetDestinationFor(file));
        }
        
        string GetDestinationFor(FileInfo file) {
            return Path.Combine(Serviceable.ProfilesService.GetPersistentDataPath(), file.Name);
        }
        
        string GetDefaultFolderPath() {
            return Path.Combine(
                Serviceable.ProfilesService.GetPersistentDataPath(),
                Rendania.Services.ProfilesService.DefaultProfileFolder
            );
        }
        
    }
}
