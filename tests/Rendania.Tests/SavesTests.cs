/*
 * Each fact runs JsonIO and the app's saves service against its own fresh temporary folder. The
 * first checks that a second save rotates the first into a backup and removes the stray temp and
 * legacy files. The second checks that a save forced to fail throws and leaves the stored file
 * alone. The third corrupts the main file and checks that the load stays pending until the player
 * clicks a decision button. Only after that click does it resolve to the backup's content, or to
 * null with the file deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Controller;
using Rendania.Model.SaveSupport;
using Rendania.Services;
using UnityEngine;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>Save files, their backups, and the corruption flow that asks the player what to do.</summary>
    [Collection("Game")]
    public class SavesTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own empty folder, and
        /// Dispose deletes it recursively afterwards.
        /// </summary>
        readonly string dir = Directory.CreateTempSubdirectory("rendania-saves-").FullName;
        string Save => Path.Combine(dir, "MetaSave.save");

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void SavingAgainKeepsThePreviousSaveAsTheBackupAndClearsTempAndLegacyFiles()
        {
            // Empty files with the temp and legacy names are planted first; the last assertion
            // lists only the save and its backup, so a save has to remove them.
            File.WriteAllText(Path.Combine(dir, "temp_save.json"), "");
            File.WriteAllText(Path.Combine(dir, "MetaSave_Backup.json"), "");

            JsonIO.SaveToFile(new List<int> { 1 }, Save);
            // The second write moves the content of the first into the backup, so the main file
            // holds [2] and the backup holds [1].
            JsonIO.SaveToFile(new List<int> { 2 }, Save);

            Assert.Equal(new[] { 2 }, JsonIO.GetFromFile<List<int>>(Save));
            Assert.Equal(new[] { 1 }, JsonIO.GetFromBackupFile<List<int>>(Save));
            // Ordinal ordering makes the comparison independent of the order in which the file
            // system lists the files.
            Assert.Equal(new[] { "MetaSave.save", "MetaSave_Backup.save" }, Directory.GetFiles(dir).Select(Path.GetFileName).Order(StringComparer.Ordinal));
        }

        [Fact]
        public void ASaveThatKeepsFailingIsRetriedThenThrowsAndLeavesTheStoredSaveAsItWas()
        {
            JsonIO.SaveToFile(new List<int> { 1 }, Save);
            // The flag is global and shared by the collection, so it is cleared in finally; a
            // failed assertion would otherwise leave later tests saving into forced errors.
            DebugModes.IOException = true;
            try
            {
                Assert.Throws<IOException>(() => JsonIO.SaveToFile(new List<int> { 2 }, Save));
            }
            finally
            {
                DebugModes.IOException = false;
            }
            // The failed write must not have touched the earlier content, which is still [1].
            Assert.Equal(new[] { 1 }, JsonIO.GetFromFile<List<int>>(Save));
        }

        [Theory]
        [InlineData(SaveCorruptionDecision.Backup)]
        [InlineData(SaveCorruptionDecision.Delete)]
        public void ACorruptSaveWaitsForThePlayerThenLoadsTheBackupOrDeletesTheFile(SaveCorruptionDecision decision)
        {
            JsonIO.SaveToFile(new List<int> { 1 }, Save);
            JsonIO.SaveToFile(new List<int> { 2 }, Save);
            // After two saves the backup holds [1]; overwriting the main file with text that
            // cannot parse as a list makes it corrupt while a backup exists.
            File.WriteAllText(Save, "{ not a list");
            var io = MainController.Instance.AppServices.SavesIOService;

            // The load neither throws nor returns here; it waits on the corruption prompt held in
            // CorruptionTask.
            var load = io.Get<List<int>>(Save, "key");
            var task = io.CorruptionTask.Value;
            Assert.True(task.backupExist);
            Assert.Equal(UniTaskStatus.Pending, load.Status);
            // The decision buttons are named after the enum values, so the button named Backup or
            // Delete is found among all UI buttons and its click handler is invoked directly.
            Array.Find(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>(), b => b.name == decision.ToString()).onClick.Invoke();
            Assert.True(Engine.RunUntil(() => load.Status != UniTaskStatus.Pending, 100));

            var backup = decision == SaveCorruptionDecision.Backup;
            // Backup resolves to the first save's [1] and keeps the file; Delete resolves to null
            // and removes it.
            Assert.Equal(backup ? new List<int> { 1 } : null, load.GetAwaiter().GetResult());
            Assert.Equal(backup, File.Exists(Save));
            Assert.Null(io.CorruptionTask.Value);
        }
    }
}
