/*
 * Reads and writes JSON files with Newtonsoft.Json, keeping one backup per file and retrying
 * failed operations. A save serializes into a temp file in the target directory, deletes the old
 * backup only when a main file exists to replace it, removes files using the older names, moves
 * the main file to the backup name and then moves the temp file onto the main path. Loads read
 * either the main file or its backup.
 */
using System.IO;
using Newtonsoft.Json;

namespace Rendania.Services
{
    public static class JsonIO
    {
        const string Legacy_TempFileName = "temp_save.json";
        const string Legacy_BackupFileSufix = "_Backup.json";
        const string TempFileName = "temp_save.save";
        const string BackupFileSufix = "_Backup.save";

        /// <summary>
        /// Each failure, including the one forced when the debug IO flag is set, retries
        /// recursively; with the default 3 there are up to four attempts, and the last exception is
        /// rethrown.
        /// </summary>
        public static void SaveToFile(object obj, string path, int retries = 3)
        {
            try
            {
                if (DebugModes.IOException)
                    throw new IOException("Debug exception.");

                ExecuteSaveToFile(obj, path);
            }
            catch
            {
                if (retries <= 0)
                    throw;

                retries--;
                SaveToFile(obj, path, retries);
            }
        }

        static void ExecuteSaveToFile(object obj, string path)
        {
            string fileName = Path.GetFileName(path);
            string directoryPath = Path.GetDirectoryName(path);
            string tempPath = Path.Combine(directoryPath, TempFileName);
            string backupPath = Path.Combine(directoryPath, GetBackupNameFor(fileName));
            string legacyTemp = Path.Combine(directoryPath, Legacy_TempFileName);
            string legacyBackup = Path.Combine(directoryPath, GetLegacyBackupNameFor(fileName));

            EnsureDirectory(directoryPath);
            WriteToTemp(obj, tempPath);
            // File.Move throws when the destination exists, so the backup must be gone before the
            // main file moves onto it; with no main file the old backup is kept.
            if (File.Exists(path))
                RemovePrevBackup(backupPath);
            RemoveLegacyFiles(legacyTemp, legacyBackup);
            RenamePrevToBackup(path, backupPath);
            // Serialization finishes before anything is deleted or moved, so a failure while
            // writing leaves the main file and backup untouched.
            RenameTempToMain(tempPath, path);
        }

        static void EnsureDirectory(string directoryPath) => Directory.CreateDirectory(directoryPath);

        static void WriteToTemp(object obj, string tempFilePath)
        {
            var serializer = new JsonSerializer();
            // Loops are skipped instead of throwing; reads use default serializer settings.
            serializer.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            serializer.Formatting = Formatting.Indented;

            using (var stream = File.CreateText(tempFilePath))
            {
                serializer.Serialize(stream, obj);
            }
        }

        static void RemovePrevBackup(string backupPath)
        {
            if (File.Exists(backupPath))
                File.Delete(backupPath);
        }

        static void RemoveLegacyFiles(string legacyTempFilePath, string legacyBackupPath)
        {
            if (File.Exists(legacyTempFilePath))
                File.Delete(legacyTempFilePath);

            if (File.Exists(legacyBackupPath))
                File.Delete(legacyBackupPath);
        }

        static void RenamePrevToBackup(string mainPath, string backupPath)
        {
            if (!File.Exists(mainPath))
                return;

            File.Move(mainPath, backupPath);
        }

        static void RenameTempToMain(string tempPath, string mainPath) => File.Move(tempPath, mainPath);
        /// <summary>
        /// Example: "profile.json" gives "profile_Backup.save" in the same directory.
        /// </summary>
        static string GetBackupNameFor(string fileName) => Path.GetFileNameWithoutExtension(fileName) + BackupFileSufix;
        static string GetLegacyBackupNameFor(string fileName) => Path.GetFileNameWithoutExtension(fileName) + Legacy_BackupFileSufix;

        public static T GetFromBackupFile<T>(string path)
            => GetFromFile<T>(GetBackupPath(path));

        /// <summary>
        /// Same scheme as SaveToFile: up to retries + 1 attempts, rethrowing the last failure.
        /// </summary>
        public static T GetFromFile<T>(string path, int retries = 3)
        {
            try
            {
                return ExecuteGetFromFile<T>(path);
            }
            catch
            {
                if (retries <= 0)
                    throw;

                retries--;
                return GetFromFile<T>(path, retries);
            }
        }

        static T ExecuteGetFromFile<T>(string path)
        {
            using (var stream = File.OpenText(path))
            {
                var serializer = new JsonSerializer();
                return (T)serializer.Deserialize(stream, typeof(T));
            }
        }

        public static void CopyToFile(string sourcePath, string destinationPath, int retries = 3)
        {
            try
            {
                ExecuteCopyToFile(sourcePath, destinationPath);
            }
            catch
            {
                if (retries <= 0)
                    throw;

                retries--;
                CopyToFile(sourcePath, destinationPath, retries);
            }
        }

        static void ExecuteCopyToFile(string sourcePath, string destinationPath)
        {
            // Creates the destination directory if needed, and any existing destination file is
            // overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
            File.Copy(sourcePath, destinationPath, true);
        }

        public static bool BackupExist(string path) => File.Exists(GetBackupPath(path));

        /// <summary>
        /// A move keeps the file's write time, so this is when the previous save was written, not
        /// when it became the backup.
        /// </summary>
        public static System.DateTime GetBackupDate(string path) => File.GetLastWriteTime(GetBackupPath(path));
        static string GetBackupPath(string path) => Path.Combine(Path.GetDirectoryName(path), GetBackupNameFor(Path.GetFileName(path)));
    }
}
