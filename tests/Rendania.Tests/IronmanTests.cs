/*
 * Tests the ironman mode in two ways: through separate host starts and inside the shared
 * in-process game. IronmanRun and IronmanSettlementTests each write a Profiles.save whose second
 * entry is an ironman profile, type a scripted session and then read the console output and the
 * JSON saves. IronmanCommandTests uses the GameFixture engine instead. Each test creates and picks
 * a new ironman profile, plays past the contract, then returns to the first profile, removes the
 * new one and reloads the world map, so every test starts from the same state. Console commands
 * are reached by reflection on their Command aliases, and each step ends with Settle so its
 * effects are visible before the next assertion.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using QFSW.QC;
using Rendania.Controller;
using Rendania.Intro;
using Rendania.Services;
using Rendania.Tools.Runtime;
using Rendania.WorldMap;
using Rendania.WorldMap.UI;
using UniRx;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Rendania.Tests
{
    /// <summary>
    /// A returning player whose ironman profile was picked last (the profiles popup's ironman slot: new, then pick)
    /// starts the world map, accepts the contract, opens the upgrades, forfeits and goes back to the menu.
    /// </summary>
    public class IronmanRun : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-ironman-").FullName;
        public readonly (int code, string output) Run;
        /// <summary>
        /// Parses a save file relative to the run's folder, such as "iron/MetaSave.save", where
        /// "iron" is the profile id.
        /// </summary>
        public JToken Read(string file) => JToken.Parse(File.ReadAllText(Path.Combine(Folder, file)));

        public IronmanRun()
        {
            // The first profile is an empty object. The second is the ironman profile with
            // lastPickTime 1, world seed 5 and an active run.
            File.WriteAllText(Path.Combine(Folder, "Profiles.save"), "[{}, {\"id\": \"iron\", \"name\": \"#1\", \"lastPickTime\": 1, \"isIronman\": true, \"isIronmanActive\": true, \"ironmanWorldSeed\": 5}]");
            Run = HostRun.Start(Folder, "click NewGameButton", "click AcceptContractButton", "wait 3", "click CapitalUpgradesPopupButton",
                "click PickSlot", "click CloseUpgradesButton", "click FinishButton", "click ConfirmButton", "click ResultMenuButton", "click QuitAppButton");
        }

        public void Dispose() => Directory.Delete(Folder, true);
    }

    public class IronmanRunTests : IClassFixture<IronmanRun>
    {
        readonly IronmanRun run;
        public IronmanRunTests(IronmanRun run) => this.run = run;

        [Fact]
        public void AnIronmanProfileSignsTheContractAndIsOfferedItsUpgrades()
        {
            // The whole output is the failure message, so a failed start shows what the host
            // printed.
            Assert.True(run.Run.code == 0, run.Run.output);
            Assert.Contains("Show IronmanContractPopup", run.Run.output);
            Assert.Contains("Show IronmanUpgradePopup", run.Run.output);
            var ironman = run.Read("iron/MetaSave.save")["ironman"];
            Assert.True((bool)ironman["acceptedTerms"]);
            // The first option of the current pick after the contract is IronmanUpgrade1.
            Assert.Equal("IronmanUpgrade1", (string)ironman["currentPick"]["options"][0]["model"]);
        }

        [Fact]
        public void AForfeitEndsTheRunAsLostOnItsProfile()
        {
            Assert.Contains("Show IronmanResultPopup", run.Run.output);
            // A forfeit sets forfeited in the meta save. On the profile at index 1 it ends the run
            // as inactive, sets the result to false and records a nonzero end time.
            Assert.True((bool)run.Read("iron/MetaSave.save")["ironman"]["forfeited"]);
            var profile = run.Read("Profiles.save")[1];
            Assert.False((bool)profile["isIronmanActive"]);
            Assert.False((bool)profile["ironmanResult"]);
            Assert.NotEqual(0L, (long)profile["ironmanEndTime"]);
        }
    }

    /// <summary>
    /// An ironman run starts with its failure rewards (the preview build counts its losses), buys the core upgrade with
    /// them, embarks, builds a camp and a house from the buildings a regular game has, and the trader sets out to it.
    /// </summary>
    public class IronmanSettlementTests
    {
        [Fact]
        public void AnIronmanRunBuysItsCoreUpgradeWithItsFailureRewardsAndItsSettlementBuildsACampAndAHouseForTheTrader()
        {
            // The saves are read and the folder is deleted before any assertion, so a failing test
            // leaves nothing behind.
            var folder = Directory.CreateTempSubdirectory("rendania-ironman-").FullName;
            File.WriteAllText(Path.Combine(folder, "Profiles.save"), "[{}, {\"id\": \"iron\", \"name\": \"#1\", \"lastPickTime\": 1, \"isIronman\": true, \"isIronmanActive\": true, \"ironmanWorldSeed\": 5}]");
            // The final "game.save" writes the Save.save read below. The two build clicks place
            // one building from category 1 and one from category 2 on separate cells.
            var (code, output) = HostRun.Start(folder, "click NewGameButton", "click AcceptContractButton", "wait 3", "click CapitalUpgradesPopupButton",
                "click CoreSlot", "click UnlockButton", "click CloseUpgradesButton", "click 1.86 0 0", "click ConfirmButton", "key Space",
                "click BuildingCategorySlot 1", "click BuildingSlot 1", "click 10.5 0 13.5", "key Escape",
                "click BuildingCategorySlot 2", "click BuildingSlot 1", "click 8.5 0 13.5", "key Escape", "wait 1", "game.save");
            var meta = JToken.Parse(File.ReadAllText(Path.Combine(folder, "iron/MetaSave.save")));
            var game = JToken.Parse(File.ReadAllText(Path.Combine(folder, "iron/Save.save")));
            Directory.Delete(folder, true);

            Assert.True(code == 0, output);
            // The test expects 2 lifetime Coins, the failure rewards this run started with.
            Assert.Equal(2, (int)meta["economy"]["lifetimeMetaCurrencies"]["Coins"]);
            Assert.Equal(new[] { "IronmanCore" }, meta["capitalState"]["unlockedUpgrades"].Values<string>());
            // The tuple comparison checks for exactly one camp and one house in a single
            // assertion.
            Assert.Equal((1, 1), (game["buildings"]["camps"].Count(), game["buildings"]["houses"].Count()));
            Assert.Equal("Trader", (string)game["trade"]["visit"]["trader"]);
        }
    }

    /// <summary>The console's ironman commands and the clicks they open or keep shut, on a new ironman profile in the running game; the default profile after.</summary>
    [Collection("Game")]
    public class IronmanCommandTests
    {
        /// <summary>
        /// Taking the fixture makes xUnit start the shared game first. The parameter itself is not
        /// used.
        /// </summary>
        public IronmanCommandTests(GameFixture game) { }

        static IProfilesService Profiles => MainController.Instance.AppServices.ProfilesService;
        static IMetaStateService Meta => MetaController.Instance.MetaServices.MetaStateService;
        /// <summary>
        /// Finds the first live object of type T and reports whether its "Content" child is active.
        /// It throws if no such object exists.
        /// </summary>
        static bool Shown<T>() where T : Component => Object.FindObjectOfType<T>().transform.Find("Content").gameObject.activeSelf;

        // a line typed into the developer console: its [Command]
        static void Type(string alias)
        {
            // Single demands exactly one static non-public IronmanRuntimeTools method whose
            // Command alias matches, and calls it with no arguments.
            typeof(IronmanRuntimeTools).GetMethods(BindingFlags.Static | BindingFlags.NonPublic)
                .Single(m => m.GetCustomAttributes<CommandAttribute>().Any(c => c.Alias == alias)).Invoke(null, null);
            Host.Program.Settle();
        }

        // the profile's menu is loaded again, with its meta services
        static void Pick(ProfileData profile)
        {
            // The profile change runs asynchronously, so the engine is stepped until the meta
            // services report loaded, within RunUntil's limit.
            Profiles.ChangeProfile(profile).Forget();
            Engine.RunUntil(() => MetaController.Instance?.MetaServices?.Loaded == true, 10_000_000);
            Host.Program.Settle();
        }

        /// <summary>
        /// play runs after the contract is accepted. underContract, if given, runs while the
        /// contract is still open.
        /// </summary>
        static void InNewIronmanProfile(Action play, Action underContract = null)
        {
            var first = Profiles.Current;
            Profiles.CreateNewProfile("#1", true);
            Pick(Profiles.Manifest.Last());
            try
            {
                Host.Program.Play("click NewGameButton");
                underContract?.Invoke();
                Host.Program.Play("click AcceptContractButton");
                Host.Program.Play("wait 3");
                play();
            }
            finally
            {
                // The finally block restores the first profile, removes the one made here and
                // reloads the world map even when an assertion fails. This keeps the shared game
                // usable for the next test.
                Pick(first);
                Profiles.RemoveProfile(Profiles.Manifest.Last()).Forget();
                TheWorldMap.Ensure();
            }
        }

        [Fact]
        public void AWonRunGoesThroughTheCitadelsCutsceneToItsResultRecordedOnce() => InNewIronmanProfile(() =>
        {
            // After ironman.win, FinishButton opens no forfeit decision, and the citadel's
            // collider accepts clicks. Escape leaves the end cutscene for the result popup.
            Type("ironman.win");
            Host.Program.Play("wait 1.5");
            Host.Program.Play("click FinishButton");
            Assert.False(Shown<View.HUD.DecisionPopup>(), "a won run can't be forfeited");
            Assert.True(Object.FindObjectOfType<IronmanCitadelHelper>().GetComponent<Collider2D>().enabled);
            Host.Program.Play("click IronmanCitadel");
            Assert.NotNull(Object.FindObjectOfType<IronmanEndCutsceneController>());
            Host.Program.Play("key Escape");
            Assert.True(Shown<IronmanResultPopup>());
            Assert.True(Profiles.Current.ironmanResult);
            // The win is also marked on the first manifest entry.
            Assert.True(Profiles.Manifest[0].ironmanEverWon);
            // Reloading the world map must show the result popup again without changing the
            // recorded end time.
            var end = Profiles.Current.ironmanEndTime;
            Host.Program.Play("wait 1");
            MainController.Instance.LoadWorldMap().Forget();
            Host.Program.Settle();
            Assert.True(Shown<IronmanResultPopup>());
            Assert.Equal(end, Profiles.Current.ironmanEndTime);
        });

        [Fact]
        public void APickIsRefusedBelowItsIronmanPriceAndBoughtAtItWithItsReward() => InNewIronmanProfile(() =>
        {
            // With 1 coin the pick is refused and nothing is unlocked. With 2 coins it is bought,
            // leaving 0 coins, one completed pick and homeEnbabled set.
            Meta.Economy.metaCurrencies["Coins"] = 1;
            foreach (var line in new[] { "click CapitalUpgradesPopupButton", "click PickSlot", "click UnlockButton" }) Host.Program.Play(line);
            Assert.Empty(Meta.Capital.unlockedUpgrades);
            Meta.Economy.metaCurrencies["Coins"] = 2;
            Host.Program.Play("click PickSlot");
            Host.Program.Play("click UnlockButton");
            Assert.Equal(new[] { "IronmanUpgrade1" }, Meta.Capital.unlockedUpgrades);
            Assert.Equal((0, 1, true), (Meta.Economy.metaCurrencies["Coins"], Meta.Ironman.completedPicks, Meta.Perks.homeEnbabled));
        });

        [Fact]
        public void NeitherTheMapUnderTheContractNorTheCitadelOfARunNotWonTakesAClick()
        {
            // previews counts the field previews shown while the map is open.
            var previews = 0;
            InNewIronmanProfile(() =>
            {
                // In a run that is not won, the citadel starts no cutscene. The same field click
                // now shows exactly one preview.
                Host.Program.Play("click IronmanCitadel");
                Assert.Null(Object.FindObjectOfType<IronmanEndCutsceneController>());
                Host.Program.Play("click PickedField");
                Assert.Equal(1, previews);
            }, () =>
            {
                // A pickable field is renamed so "click PickedField" can find it. Under the open
                // contract, that click shows no preview.
                World.Map.FieldsMap.Values.First(World.Map.CanBePicked).name = "PickedField";
                WorldController.Instance.WorldServices.WorldBlackboardService.OnFieldPreviewShown.Subscribe(_ => previews++);
                Host.Program.Play("click PickedField");
                Assert.Equal(0, previews);
            });
        }

        [Fact]
        public void YearsRunningOutLeaveTheRunOpenUntilItIsForfeited() => InNewIronmanProfile(() =>
        {
            // ironman.loose shows no result popup and leaves the profile active. Only FinishButton
            // followed by ConfirmButton forfeits and ends the run.
            Type("ironman.loose");
            Assert.False(Shown<IronmanResultPopup>());
            Assert.True(Profiles.Current.isIronmanActive);
            Host.Program.Play("click FinishButton");
            Host.Program.Play("click ConfirmButton");
            Assert.True(Shown<IronmanResultPopup>());
            Assert.True(Meta.Ironman.forfeited);
            Assert.False(Profiles.Current.isIronmanActive);
        });
    }
}
