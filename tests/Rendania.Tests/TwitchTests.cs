using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Rendania.Controller;
using Rendania.Services.Twitch;
using UnityEngine;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// Two starts on one folder. The first: a returning player logs in from the options' Twitch tab; on the world map, with
    /// a second caravan, the embark screen's poll holds the caravan until it ends; in the settlement the chat game
    /// answers chat lines typed to the console, in the chat that a viewer hears. The second logs in with the stored token
    /// and logs out.
    /// </summary>
    public class TwitchRuns
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-twitch-").FullName;
        public readonly string First, Second, Chat;
        TwitchTests.Viewer ann;

        public TwitchRuns()
        {
            First = HostRun.Start(Folder, Lines()).output;
            Chat = ann.Heard;
            ann.Dispose();
            Second = HostRun.Start(Folder, "click OptionsButton", "click TwitchButton", "click LogoutButton").output;
        }

        IEnumerable<string> Lines()
        {
            // a viewer in the chat at the shipped config's port, where the host starts the stand-in
            ann = new TwitchTests.Viewer(6667, "ann");
            foreach (var line in new[] { "click OptionsButton", "click SkipTutorial", "click ConfirmButton", "click TwitchButton",
                         "click LoginButton", "wait 1", "click TwitchClose", "click NewGameButton", "meta.grantReward CaravanSlot",
                         "click -1.86 0 0", "click StartVoteButton", "click ConfirmButton", "twitch.chatmsg ann !help" })
                yield return line;
            // the help answered in chat: the lines before it are done; the poll runs 15 s of the real clock, while the host waits
            ann.Hear("Join the town", 1);
            Thread.Sleep(16000);
            yield return "wait 1";
            yield return "twitch.chatmsg ann !help";
            // the poll's result asked for; it arrives while the host waits
            ann.Hear("Join the town", 2);
            Thread.Sleep(1000);
            foreach (var line in new[] { "wait 1", "click ConfirmButton", "click ConfirmButton", "key Space", "wait 1", "twitch.chatmsg ann !town", "wait 1",
                         "twitch.chatmsg ann !rest", "game.save", "twitch.chatmsg ann !leave", "wait 1" })
                yield return line;
            ann.Hear("no longer act for the town", 1);
        }
    }

    public class TwitchRunsTests : IClassFixture<TwitchRuns>
    {
        readonly TwitchRuns runs;
        public TwitchRunsTests(TwitchRuns runs) => this.runs = runs;

        [Fact]
        public void A_login_is_stored_for_the_next_start_until_the_player_logs_out()
        {
            Assert.Contains("OpenURL: http://localhost:8080/oauth2/authorize", runs.First);
            Assert.Contains("COMPLETED BROADCASTER!. USER: 1 : Streamer", runs.First);
            Assert.DoesNotContain("OpenURL", runs.Second);
            Assert.Contains("COMPLETED BROADCASTER!. USER: 1 : Streamer", runs.Second);
            Assert.DoesNotContain("TwitchToken", File.ReadAllText(Path.Combine(runs.Folder, "PlayerPrefs.json")));
        }

        [Fact]
        public void The_embark_screens_poll_holds_the_embark_until_its_result()
        {
            var output = runs.First;
            int At(string part, int from = 0) => output.IndexOf(part, from, StringComparison.Ordinal);
            var poll = At("[TW][POLL] Start Caravan pool");
            var confirm = At("> click ConfirmButton", poll);
            var result = At("GET: http://localhost:8080/helix/polls?");
            Assert.True(0 < poll && poll < confirm && confirm < result && result < At("Loading scene 1"), output);
            Assert.Contains("Loaded: game services", output);
        }

        [Fact]
        public void The_chat_game_answers_help_join_an_effect_and_leave()
        {
            Assert.Contains("Join the town with !town", runs.Chat);
            Assert.Contains("ann now act for the town.", runs.Chat);
            Assert.Contains("[TW][CHAT] Execute ActorEffectProcessor for ann", runs.First);
            Assert.Equal(new[] { "TwitchRest" }, JObject.Parse(File.ReadAllText(Path.Combine(runs.Folder, "Save.save")))["twitch"]["activeEffects"].Values<string>());
            Assert.Contains("no longer act for the town", runs.Chat);
        }
    }

    /// <summary>The game in this process, logged in to the stand-in that the host starts, with viewers in its chat.</summary>
    [Collection("Game")]
    public class TwitchTests : IDisposable
    {
        readonly global::Twitch.TwitchServer server = Host.Program.StartTwitch();
        static Services.IServices App => MainController.Instance.AppServices;
        static ITwitchService Twitch => App.TwitchService;

        public void Dispose()
        {
            Twitch.LogOut();
            server.Dispose();
        }

        static bool Run(Func<bool> done) => Engine.RunUntil(done, 20000);

        void LogIn()
        {
            Twitch.LogIn().Forget();
            Assert.True(Run(() => Twitch.GetChatStatus() == ChatConnectionStatus.Connected));
        }

        [Fact]
        public void A_refused_login_leaves_Twitch_off()
        {
            var config = MainController.Instance.Settings.twitchConfig;
            var secret = config.clientSecret;
            config.clientSecret = "not the client's";
            try
            {
                Twitch.LogIn().Forget();
                Assert.True(Run(() => Twitch.ErrorTask.Value != null));
            }
            finally { config.clientSecret = secret; }
            Assert.False(Twitch.IsActive());
            // the player's answer to the question about the failed request
            Host.Program.Play("click Logout");
            Assert.Null(Twitch.ErrorTask.Value);
            Assert.False(Twitch.IsLoggedIn.Value);
            Assert.Equal(ChatConnectionStatus.None, Twitch.GetChatStatus());
        }

        [Fact]
        public void Chat_votes_decide_a_world_map_poll_and_a_vote_after_its_end_is_not_counted()
        {
            LogIn();
            using var ann = new Viewer(server.ChatPort, "ann");
            using var bob = new Viewer(server.ChatPort, "bob");
            using var cy = new Viewer(server.ChatPort, "cy");
            var duration = App.TwitchPrefsService.PollsSecDuration.Value;
            App.TwitchPrefsService.PollsSecDuration.Value = 2;
            // a second caravan to pick from, as a meta perk gives
            var caravans = MetaController.Instance.MetaServices.MetaStateService.EmbarkBonuses.caravans;
            caravans.Add(caravans[0]);
            var world = WorldController.Instance.WorldServices.WorldPollsService;
            var pick = world.GetCaravanPickState();
            try
            {
                App.TwitchPollService.StartPoolFor(pick, new[] { "I", "II" }).Forget();
                Assert.True(Run(() => App.TwitchPollService.GetPhaseFor(pick) == TwitchPollPhase.InProgress));
                ann.Say("2");
                // no frames while the poll ends: the game asks for the result only after the late votes are in
                Thread.Sleep(2500);
                bob.Say("1");
                cy.Say("Caravan I");
                Thread.Sleep(300);
                Assert.True(Run(() => App.TwitchPollService.GetPhaseFor(pick) == TwitchPollPhase.Done));
            }
            finally
            {
                App.TwitchPrefsService.PollsSecDuration.Value = duration;
                caravans.RemoveAt(1);
            }
            Assert.False(world.CanPickCaravan(0));
            Assert.True(world.CanPickCaravan(1));
        }

        [Fact]
        public void A_login_logged_in_full_detail_keeps_the_tokens_out_of_the_log()
        {
            var config = MainController.Instance.Settings.twitchConfig;
            var level = config.logLevel;
            var logged = new List<string>();
            void Catch(string text, string stack, LogType type) => logged.Add(text);
            config.logLevel = RendaniaLogLevel.All;
            Application.logMessageReceived += Catch;
            try { LogIn(); }
            finally
            {
                Application.logMessageReceived -= Catch;
                config.logLevel = level;
            }
            var chat = logged.FindAll(l => l.Contains("[TW][CHAT] W: "));
            Assert.Contains(chat, l => l.Contains("PASS oauth:"));
            Assert.Contains(chat, l => l.Contains("NICK streamer"));
            Assert.DoesNotContain(logged, l => l.Contains(Twitch.Token.token) || l.Contains(Twitch.Token.refreshToken));
        }

        [Fact]
        public void A_chat_dropped_for_silence_gives_the_next_try_its_own_time_and_connects_again()
        {
            var config = MainController.Instance.Settings.twitchConfig;
            var (timeout, port) = (config.secondsToTimeoutChat, config.chatPort);
            // a chat server slow to answer, as one across the network is: it lets the game in and says nothing yet
            var slow = new TcpListener(IPAddress.Loopback, 0);
            slow.Start();
            try
            {
                LogIn();
                config.secondsToTimeoutChat = 2;
                config.chatPort = ((IPEndPoint)slow.LocalEndpoint).Port;
                Assert.True(Run(() => Twitch.GetChatStatus() == ChatConnectionStatus.Disconnected));
                Assert.True(Run(() => Twitch.GetChatStatus() == ChatConnectionStatus.Connecting));
                // the new try waits for the server's first line through its own 2 s (120 frames) of silence
                Assert.False(Engine.RunUntil(() => Twitch.GetChatStatus() != ChatConnectionStatus.Connecting, 100));
                config.chatPort = port;
                Assert.True(Run(() => Twitch.GetChatStatus() == ChatConnectionStatus.Disconnected));
                Assert.True(Run(() => Twitch.GetChatStatus() == ChatConnectionStatus.Connected));
            }
            finally
            {
                config.secondsToTimeoutChat = timeout;
                config.chatPort = port;
                slow.Stop();
            }
        }

        /// <summary>A viewer in the broadcaster's chat, as an IRC client joins it.</summary>
        public sealed class Viewer : IDisposable
        {
            readonly TcpClient tcp = new();
            readonly StreamWriter writer;
            readonly List<string> lines = new();

            /// <summary>Joins as soon as the chat at that port listens, within a minute.</summary>
            public Viewer(int port, string name)
            {
                for (var until = DateTime.Now.AddMinutes(1); !tcp.Connected && DateTime.Now < until;)
                    try { tcp.Connect("127.0.0.1", port); }
                    catch (SocketException) { Thread.Sleep(100); }
                writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
                var reader = new StreamReader(tcp.GetStream());
                new Thread(() =>
                {
                    try { for (string l; (l = reader.ReadLine()) != null;) lock (lines) lines.Add(l); }
                    catch (IOException) { }
                }) { IsBackground = true }.Start();
                writer.WriteLine("NICK " + name);
                writer.WriteLine("JOIN #streamer");
            }

            public void Say(string text) => writer.WriteLine("PRIVMSG #streamer :" + text);

            public string Heard
            {
                get { lock (lines) return string.Join("\n", lines); }
            }

            /// <summary>Waits, a minute at most, until a part of a line has been heard that many times.</summary>
            public void Hear(string part, int times)
            {
                for (var until = DateTime.Now.AddMinutes(1); DateTime.Now < until && Heard.Split(part).Length <= times;) Thread.Sleep(100);
            }

            public void Dispose() => tcp.Dispose();
        }
    }
}
