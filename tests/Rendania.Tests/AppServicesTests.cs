/*
 * Three test classes. BuildAndArgsTests checks pure rules on throwaway BuildData objects and on a
 * command line reader whose private args field is set by reflection. AppServicesTests works on the
 * running game's app services in the shared Game collection; every test that changes shared prefs,
 * build flags or configs puts the old values back in finally. TimeScaleTests swaps
 * GameController.Instance for DispatchProxy chains, so the time-scale service can be tested
 * without a started game, and restores the real controller and the global time scale in Dispose.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Controller;
using Rendania.Model.Configs;
using Rendania.Services;
using Rendania.Services.Analytics;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>What a build type implies and how the command line is read: pure rules.</summary>
    public class BuildAndArgsTests
    {
        /// <summary>
        /// BuildData is a ScriptableObject, so it is made with CreateInstance; "out" is the root
        /// that every expected path starts from.
        /// </summary>
        static BuildData Build(BuildType type, BuildPlatform platform, bool experimental = false, bool demo = false)
        {
            var build = ScriptableObject.CreateInstance<BuildData>();
            build.type = type;
            build.platform = platform;
            build.isExperimental = experimental;
            build.isDemo = demo;
            build.buildPath = "out";
            return build;
        }

        /// <summary>
        /// Marker and folder follow different precedence. Development with demo gives marker D but
        /// folder Demo, while Dev with experimental and demo gives marker E and still folder Demo.
        /// </summary>
        [Theory]
        [InlineData(BuildType.Release, false, false, "R", "Release")]
        [InlineData(BuildType.Dev, false, false, "D", "Dev")]
        [InlineData(BuildType.Release, false, true, " Demo", "Demo")]
        [InlineData(BuildType.Development, false, true, "D", "Demo")]
        [InlineData(BuildType.Dev, true, true, "E", "Demo")]
        [InlineData(BuildType.Release, true, false, "E", "Experimental")]
        public void TheMarkerAndTheFolderEachTakeTheirFirstMatchingFlag(BuildType type, bool experimental, bool demo, string marker, string folder)
        {
            var build = Build(type, BuildPlatform.Steam, experimental, demo);
            Assert.Equal(marker, build.GetBuildTypeMarker());
            Assert.EndsWith(marker, build.GetVersion());
            Assert.Equal(System.IO.Path.Combine("out", "Steam", folder, ""), build.GetFullBuildPath());
        }

        [Fact]
        public void OnlyMicrosoftBuildsEndInABuildFolderAndOnlyExperimentalEpicBuildsGetTheirOwnAppName()
        {
            // The Microsoft platform alone adds a Build folder under the type folder.
            Assert.Equal(System.IO.Path.Combine("out", "Microsoft", "Release", "Build"), Build(BuildType.Release, BuildPlatform.Microsoft).GetFullBuildPath());
            // The experimental flag switches to the experimental app name on the first two builds'
            // platform only; an experimental build on another platform keeps the default name.
            Assert.Equal(Build(BuildType.Release, BuildPlatform.Epic).GetExperimentalAppName(), Build(BuildType.Release, BuildPlatform.Epic, true).GetAppName());
            Assert.Equal(Build(BuildType.Release, BuildPlatform.Epic).GetDefaultAppName(), Build(BuildType.Release, BuildPlatform.Steam, true).GetAppName());
            // A platform value outside the enum makes the path builder throw
            // NotImplementedException.
            Assert.Throws<NotImplementedException>(() => Build(BuildType.Release, (BuildPlatform)99).GetFullBuildPath());
        }

        [Fact]
        public void AnArgumentGivesItsValueAfterTheKeyAndAnAbsentOneGivesNull()
        {
            var reader = new CommandLineArgsReader();
            // args is a private instance field, so reflection sets a known command line on it.
            typeof(CommandLineArgsReader).GetField("args", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(reader, new[] { "game", "-profile=abc", "-resetkeybinds" });

            // GetArg is asked with the bare key and returns the text after '='; HasKey is asked
            // with the dash as written.
            Assert.Equal("abc", reader.GetArg("profile"));
            Assert.Null(reader.GetArg("seed"));
            Assert.True(reader.HasKey("-resetkeybinds"));
            Assert.False(reader.HasKey("seed"));
        }
    }

    /// <summary>The app services that the start creates, on the running game.</summary>
    [Collection("Game")]
    public class AppServicesTests
    {
        /// <summary>
        /// The running game's app services, cast to the concrete type to reach its service
        /// properties.
        /// </summary>
        static AppServices App => (AppServices)MainController.Instance.AppServices;

        /// <summary>
        /// A fresh service loads the stored prefs as a new start would. Load is not awaited, so
        /// engine frames run until Loaded, with 100 as the limit, and a timeout fails the test.
        /// </summary>
        static ClientPrefsService LoadPrefs()
        {
            var service = new ClientPrefsService();
            service.Load().Forget();
            Assert.True(Engine.RunUntil(() => service.Loaded, 100));
            return service;
        }

        [Fact]
        public void SavedPrefsAndKeyBindingsAreWhatTheNextStartLoads()
        {
            var prefs = App.ClientPrefsService;
            var action = App.InputService.Config.asset.actionMaps.First().First();
            // The original value is kept so finally can restore it and save again for the other
            // tests.
            var before = prefs.CameraMouseSensitivity.Value;
            try
            {
                prefs.CameraMouseSensitivity.Value = 0.123f;
                action.ApplyBindingOverride(0, "<Keyboard>/f12");
                prefs.Save();
                // The override is cleared before loading, so the f12 path can only come back from
                // what Save stored.
                action.ApplyBindingOverride(0, null);

                var loaded = LoadPrefs();
                Assert.Equal(0.123f, loaded.CameraMouseSensitivity.Value);
                Assert.Equal("<Keyboard>/f12", action.bindings[0].effectivePath);
            }
            finally
            {
                action.ApplyBindingOverride(0, null);
                prefs.CameraMouseSensitivity.Value = before;
                prefs.Save();
            }
        }

        [Fact]
        public void StoredPrefsAreCappedAtTheMaxVolumeAndLoseUnknownLanguagesAndGoods()
        {
            var store = App.PrefsService;
            // The stored JSON is kept and written back in finally, so the invalid prefs written
            // here do not outlive the test.
            var saved = store.GetString(Prefs.ClientPrefs);
            try
            {
                var max = MainController.Instance.Sounds.maxMusicVolume;
                // This writes a music volume one above the max, an unknown language and an unknown
                // good. Loading must clamp the volume to the max, fall back to en and drop the
                // good.
                store.SetString(Prefs.ClientPrefs, JSON.ToJson(new ClientPrefsService.ClientPrefs
                {
                    musicVolume = max + 1, language = "xx", fuelAllowedByDefault = new() { "NoSuchGood" },
                }));

                var loaded = LoadPrefs();
                Assert.Equal(max, loaded.MusicVolume.Value);
                Assert.Equal("en", loaded.Language.Value);
                Assert.Empty(loaded.FuelAllowedByDefault);
            }
            finally
            {
                store.SetString(Prefs.ClientPrefs, saved);
            }
        }

        [Fact]
        public void AMissingTextShowsItsKeyMarkedUnlessTheBuildHidesTheMarkup()
        {
            var texts = App.TextsService;
            var build = MainController.Instance.Build;
            // An empty key yields a fixed text, and any other key is shown between > and <.
            Assert.Equal(">Missing key<", texts.GetLocaText(""));
            Assert.Equal(">no.such.key<", texts.GetLocaText("no.such.key"));
            // Build is shared by the running game, so the flag is reset in finally.
            build.hideMissingTextsMarkup = true;
            try
            {
                Assert.Equal("no.such.key", texts.GetLocaText("no.such.key"));
            }
            finally
            {
                build.hideMissingTextsMarkup = false;
            }
        }

        [Fact]
        public void InactiveLanguagesAndExperimentalOnesOutsideExperimentalBuildsAreNotSupported()
        {
            var texts = App.TextsService;
            var config = MainController.Instance.Settings.locaConfig;
            var languages = config.languages;
            // Two extra languages are added: xe is active but experimental, and xi is inactive.
            // The original array is kept for restoring.
            config.languages = languages.Concat(new[]
            {
                new LanguageConfig { code = "xe", isActive = true, isExperimental = true },
                new LanguageConfig { code = "xi", isActive = false },
            }).ToArray();
            try
            {
                Assert.False(texts.IsSupported("xe"));
                Assert.False(texts.IsSupported("xi"));
                // Only the configured languages that are active and not experimental remain, here
                // en and de.
                Assert.Equal(new[] { "en", "de" }, texts.GetSupportedLanguages());
                MainController.Instance.Build.isExperimental = true;
                Assert.True(texts.IsSupported("xe"));
                // An inactive language is missing even from the index lookup, which gives -1.
                Assert.Equal(-1, texts.GetIndexOf("xi"));
            }
            finally
            {
                MainController.Instance.Build.isExperimental = false;
                config.languages = languages;
            }
        }

        [Fact]
        public void APercentageCarriesTheAskedSignAndTheLanguagesSpacingAndOrder()
        {
            var texts = App.TextsService;
            var language = texts.GetLanguage("en");
            // A minus is the en dash character, not a hyphen. showPlus alone drops the sign of a
            // negative, so -5 gives 5%.
            Assert.Equal("–5%", texts.GetPercentage(-5, showMinus: true));
            Assert.Equal("5%", texts.GetPercentage(-5, showPlus: true));
            Assert.Equal("+5%", texts.GetPercentage(5, showPlus: true));
            language.hasPercentageSpace = true;
            language.hasPercentageInFront = true;
            try
            {
                // With both language flags the sign stays first, then a no-break space, then the
                // percent sign before the number.
                Assert.Equal("+\u00A0%5", texts.GetPercentage(5, showPlus: true));
            }
            finally
            {
                language.hasPercentageSpace = false;
                language.hasPercentageInFront = false;
            }
        }

        /// <summary>
        /// A test screen that only counts its Back calls.
        /// </summary>
        class Screen : IBackable
        {
            public int backs;
            public void Back() => backs++;
        }

        /// <summary>
        /// Escape goes down for one frame and up for the next, so each call is one full press and
        /// release.
        /// </summary>
        static void PressCancel()
        {
            var escape = Keyboard.current[Key.Escape];
            UnityEngine.InputSystem.LowLevel.InputState.Change(escape, 1f);
            Engine.Frame();
            UnityEngine.InputSystem.LowLevel.InputState.Change(escape, 0f);
            Engine.Frame();
        }

        [Fact]
        public void CancelBacksOutOfTheLastRegisteredScreenOncePerCooldown()
        {
            // Registered in this order, top is the last one and the one Cancel goes to.
            var (under, top) = (new Screen(), new Screen());
            App.BackableService.Register(under);
            App.BackableService.Register(top);
            try
            {
                PressCancel();
                // The second press falls inside the cooldown, so top is backed only once, giving
                // (0, 1).
                PressCancel();
                Assert.Equal((0, 1), (under.backs, top.backs));

                App.BackableService.Unregister(top);
                // Waiting past the cooldown on unscaled time lets the next press count, and with
                // top unregistered it reaches under.
                var ready = Time.unscaledTime + MainController.Instance.Settings.backButtonCooldown;
                Engine.RunUntil(() => Time.unscaledTime > ready, 1000);
                PressCancel();
                Assert.Equal((1, 1), (under.backs, top.backs));
            }
            finally
            {
                App.BackableService.Unregister(under);
                App.BackableService.Unregister(top);
            }
        }

        /// <summary>
        /// An empty Popup subclass, enough to be added as a component.
        /// </summary>
        class TestPopup : Rendania.View.Popups.Popup { }

        [Fact]
        public void APopupShownTwiceIsListedOnceAndItsCloseLeavesNoneActive()
        {
            var popups = App.PopupsService;
            var popup = new GameObject("popup").AddComponent<TestPopup>();
            Assert.False(popups.AnyPopupActive());
            // The popup is shown twice but closed once, and none stays active, so the repeated
            // show added no second entry.
            popups.PopupShown(popup);
            popups.PopupShown(popup);
            popups.PopupClosed(popup);
            Assert.False(popups.AnyPopupActive());
            UnityEngine.Object.Destroy(popup.gameObject);
        }

        /// <summary>
        /// In these rows a release build sends; a dev build does not; a dev experimental build
        /// sends only when experimental builds are forced; and forceActive sends from a dev build.
        /// </summary>
        [Theory]
        [InlineData(BuildType.Release, false, false, false, true)]
        [InlineData(BuildType.Dev, false, false, false, false)]
        [InlineData(BuildType.Dev, true, true, false, true)]
        [InlineData(BuildType.Dev, true, false, false, false)]
        [InlineData(BuildType.Dev, false, false, true, true)]
        public void AnalyticsAreSentOnlyFromReleaseExperimentalOrForcedBuilds(BuildType type, bool experimental, bool forceExperimental, bool forceActive, bool sends)
        {
            var build = MainController.Instance.Build;
            var config = MainController.Instance.Settings.analyticsConfig;
            // These four values belong to the running game, so they are saved and put back in
            // finally.
            var (oldType, oldExperimental, oldForceExperimental, oldForce) = (build.type, build.isExperimental, config.forceActiveExperimentalBuilds, config.forceActive);
            (build.type, build.isExperimental, config.forceActiveExperimentalBuilds, config.forceActive) = (type, experimental, forceExperimental, forceActive);
            try
            {
                // Each row makes a new service so the sender is chosen from the flags set just
                // above; the sender is disposed after its type is checked.
                var sender = new AnalyticsService().Sender;
                Assert.Equal(sends ? typeof(KinesisSender) : typeof(DebugSender), sender.GetType());
                sender.Dispose();
            }
            finally
            {
                (build.type, build.isExperimental, config.forceActiveExperimentalBuilds, config.forceActive) = (oldType, oldExperimental, oldForceExperimental, oldForce);
            }
        }
    }
}

namespace Rendania.Tests
{
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// The time-scale locks. The service reads whether pause is blocked from the game's effects, and no game is
    /// started here: the game controller is a proxy that answers only the game services' effects.
    /// </summary>
    [Collection("Game")]
    public class TimeScaleTests : IDisposable
    {
        /// <summary>
        /// Answers each call by method name from Given. A call with no entry returns the default of
        /// a value return type, or null otherwise. Property getters are looked up as get_Name.
        /// </summary>
        public class Answers : DispatchProxy
        {
            public Dictionary<string, Func<object>> Given = new();
            protected override object Invoke(MethodInfo method, object[] args) =>
                Given.TryGetValue(method.Name, out var f) ? f() : method.ReturnType.IsValueType ? Activator.CreateInstance(method.ReturnType) : null;
        }

        /// <summary>
        /// DispatchProxy.Create builds a T whose calls go to Answers.Invoke; the cast through
        /// object reaches the Answers instance to hand it the table.
        /// </summary>
        static T Proxy<T>(Dictionary<string, Func<object>> given)
        {
            var proxy = DispatchProxy.Create<T, Answers>();
            ((Answers)(object)proxy).Given = given;
            return proxy;
        }

        /// <summary>
        /// Instance is set through reflection, both to install the proxy and to restore the real
        /// controller.
        /// </summary>
        static readonly PropertyInfo instance = typeof(GameController).GetProperty(nameof(GameController.Instance));
        /// <summary>
        /// The real controller and the global time scale are captured at construction so Dispose
        /// can put them back.
        /// </summary>
        readonly object game = GameController.Instance;
        readonly float globalScale = MainController.Instance.AppServices.BlackboardService.GlobalTimeScale.Value;
        /// <summary>
        /// The effects proxy reads this on each IsPauseBlocked call, so a test can change it after
        /// setup.
        /// </summary>
        bool pauseBlocked;
        readonly TimeScaleService time = new();

        public TimeScaleTests()
        {
            // The chain runs from Instance to GameServices to EffectsService, which reports Loaded
            // as true and takes pause blocking from the field.
            var effects = Proxy<IEffectsService>(new() { ["get_Loaded"] = () => true, ["IsPauseBlocked"] = () => pauseBlocked });
            var services = Proxy<IGameServices>(new() { ["get_EffectsService"] = () => effects });
            instance.SetValue(null, Proxy<IGameController>(new() { ["get_GameServices"] = () => services }));
            // Each test starts at speed 2, which is what a resume is expected to bring back.
            time.Change(2f, false);
        }

        public void Dispose()
        {
            instance.SetValue(null, game);
            MainController.Instance.AppServices.BlackboardService.GlobalTimeScale.Value = globalScale;
        }

        [Fact]
        public void TheFirstLockPausesAndReleasingTheLastOneResumesThePreviousSpeed()
        {
            var a = new object();
            var b = new object();
            // With two lock holders the pause lasts until both are released, and then speed 2
            // returns.
            time.Lock(a, null);
            Assert.True(time.IsPaused());
            time.Lock(b, null);
            time.Release(a);
            Assert.True(time.IsPaused());
            time.Release(b);
            Assert.Equal(2f, time.Scale.Value);
        }

        [Fact]
        public void UnderALockThePlayersSpeedChangeIsRefusedAndTheLockAnswersIt()
        {
            // Under a lock, a player's change is refused and calls the lock's callback once; a
            // change not made by the player is refused without calling it. So answered ends at 1
            // and the speed stays 0.
            var answered = 0;
            time.Lock(this, () => answered++, disableLockSound: true);
            time.Change(3f, userBased: true);
            time.Change(3f, userBased: false);
            Assert.Equal(0f, time.Scale.Value);
            Assert.Equal(1, answered);
            // With autoUnpause false, the release leaves the game paused.
            time.Release(this, autoUnpause: false);
            Assert.True(time.IsPaused());
        }

        [Fact]
        public void PausingTwiceStillUnpausesAtNormalSpeed()
        {
            // Pausing twice and then unpausing lands on speed 1, not on the earlier 2 or on 0.
            time.Pause();
            time.Pause();
            time.Unpause();
            Assert.Equal(1f, time.Scale.Value);
        }

        [Fact]
        public void WhenPauseIsBlockedOnlyALockPausesAndItsReleaseAlwaysResumes()
        {
            // With pause blocked, Pause leaves speed 2 while a lock still pauses, and the lock's
            // release brings 2 back even with autoUnpause false.
            pauseBlocked = true;
            time.Pause();
            Assert.Equal(2f, time.Scale.Value);
            time.Lock(this, null);
            Assert.True(time.IsPaused());
            time.Release(this, autoUnpause: false);
            Assert.Equal(2f, time.Scale.Value);
        }
    }
}
