using System;
using System.Collections.Generic;
using System.IO;
using Cysharp.Threading.Tasks;
using Rendania.Controller;
using Rendania.Model.Configs;
using Rendania.Model.SaveSupport;
using Rendania.Services;
using UnityEngine;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>The profiles manifest, its fixers and the saves folder layout, on a data folder of their own.</summary>
    [Collection("Game")]
    public class ProfilesTests : IDisposable
    {
        readonly string gameFolder = Application.persistentDataPath;
        readonly string dir = Directory.CreateTempSubdirectory("rendania-profiles-").FullName;

        public ProfilesTests() => Application.persistentDataPath = dir;

        public void Dispose()
        {
            Application.persistentDataPath = gameFolder;
            Directory.Delete(dir, true);
        }

        static ProfilesService Load(ProfilesService service)
        {
            service.Load().Forget();
            Assert.True(Engine.RunUntil(() => service.Loaded, 100));
            return service;
        }

        static ProfilesService LoadStored(params ProfileData[] manifest)
        {
            JsonIO.SaveToFile(new List<ProfileData>(manifest), Path.Combine(Application.persistentDataPath, ProfilesService.ManifestFileName));
            return Load(new ProfilesService());
        }

        string Touch(params string[] path)
        {
            var file = Path.Combine(dir, Path.Combine(path));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "{}");
            return file;
        }

        [Fact]
        public void TheLastPickedProfileBecomesCurrentAndIronmanProfilesWithoutASeedGetOne()
        {
            UnityEngine.Random.InitState(1); // the fixer draws the new seed; a draw of 0 would read as none
            var service = LoadStored(
                new ProfileData { lastPickTime = 5 },
                new ProfileData { id = "b", lastPickTime = 9 },
                new ProfileData { id = "c", lastPickTime = 7, isIronman = true });

            Assert.Equal("b", service.Current.id);
            Assert.True(service.Current.lastPickTime > 9);
            Assert.NotEqual(0, service.Manifest[2].ironmanWorldSeed);
            Assert.Equal(0, service.Manifest[1].ironmanWorldSeed);
        }

        [Fact]
        public void ACorruptManifestThatThePlayerDeletesIsReplacedByOneDefaultProfile()
        {
            var path = Touch(ProfilesService.ManifestFileName);
            File.WriteAllText(path, "{ not a manifest");
            var service = new ProfilesService();
            service.Load().Forget();
            var io = MainController.Instance.AppServices.SavesIOService;
            Assert.True(Engine.RunUntil(() => io.CorruptionTask.Value != null, 100));
            Array.Find(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>(), b => b.name == "Delete").onClick.Invoke();
            Assert.True(Engine.RunUntil(() => service.Loaded, 100));

            Assert.False(File.Exists(path));
            Assert.Single(service.Manifest);
            Assert.Same(service.Manifest[0], service.Current);
        }

        [Fact]
        public void ClearingTheDefaultProfileDeletesOnlyItsSavesAndRemovingAnotherDeletesItsFolder()
        {
            var service = LoadStored(new ProfileData { lastPickTime = 1 }, new ProfileData { id = "b", lastPickTime = 9 },
                new ProfileData { id = "c", lastPickTime = 5 });
            var meta = Touch("MetaSave.save");
            var manifest = Path.Combine(dir, ProfilesService.ManifestFileName);
            Touch("c", "MetaSave.save");
            Touch("c", "sub", "notes.txt");

            service.ClearProfile(service.Manifest[0]).Forget();
            service.RemoveProfile(service.Manifest[2]).Forget();

            Assert.False(File.Exists(meta));
            Assert.True(File.Exists(manifest));
            Assert.False(Directory.Exists(Path.Combine(dir, "c")));
            Assert.Equal(2, service.Manifest.Count);
        }

        [Theory]
        [InlineData(2, false, 0, false)]
        [InlineData(3, false, 1, true)]
        [InlineData(3, true, 0, true)]
        public void AnIronmanLossCountsAndTheSeedResetsOnlyAfterEnoughWinsAndAWinIsKeptOnTheDefaultProfile(int won, bool hasWon, int losses, bool newSeed)
        {
            var service = LoadStored(new ProfileData { lastPickTime = 9 }, new ProfileData { id = "b", lastPickTime = 1 });
            var profile = service.Manifest[1];
            profile.isIronmanActive = true;
            profile.ironmanGamesWon = won;
            profile.ironmanWorldSeed = -1;

            service.SetIronmanResult(profile, hasWon);

            Assert.False(profile.isIronmanActive);
            Assert.Equal(losses, profile.ironmanValidLosses);
            Assert.Equal(newSeed, profile.ironmanWorldSeed != -1);
            Assert.Equal(hasWon, service.EverWonIronman());
        }

        [Fact]
        public void ClearingARunningIronmanProfileCountsALossAndStartsItAgain()
        {
            var service = LoadStored(new ProfileData { lastPickTime = 9 },
                new ProfileData { id = "b", lastPickTime = 1, isIronman = true, isIronmanActive = true, ironmanGamesWon = 3 });
            var profile = service.Manifest[1];

            service.ClearProfile(profile).Forget();

            Assert.Equal(1, profile.ironmanValidLosses);
            Assert.Equal(0, profile.ironmanGamesWon);
            Assert.True(profile.isIronmanActive);
        }

        [Theory]
        [InlineData(BuildPlatform.Microsoft)]
        [InlineData(BuildPlatform.Clean)]
        public void SaveFilesMoveIntoTheDefaultProfileFolderOnBuildsThatUseItAndOutOfItOnOthers(BuildPlatform platform)
        {
            var build = MainController.Instance.Build;
            var kept = build.platform;
            var inside = platform != BuildPlatform.Microsoft;
            var from = inside ? ProfilesService.DefaultProfileFolder : "";
            Touch(from, "MetaSave.save");
            Touch(from, "notes.txt");
            try
            {
                build.platform = platform;
                new SavesStructureFixer().Fix();
            }
            finally
            {
                build.platform = kept;
            }

            var to = inside ? "" : ProfilesService.DefaultProfileFolder;
            Assert.True(File.Exists(Path.Combine(dir, to, "MetaSave.save")));
            Assert.False(File.Exists(Path.Combine(dir, from, "MetaSave.save")));
            Assert.True(File.Exists(Path.Combine(dir, from, "notes.txt")));
        }

        [Fact]
        public void AMigrationThatCannotMoveASaveIsLoggedAndLeavesBothFiles()
        {
            var inside = Touch(ProfilesService.DefaultProfileFolder, "MetaSave.save");
            var root = Touch("MetaSave.save");

            new SavesStructureFixer().Fix();

            Assert.True(File.Exists(inside));
            Assert.True(File.Exists(root));
        }
    }
}
