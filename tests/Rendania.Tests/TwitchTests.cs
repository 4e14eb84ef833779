using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Cysharp.Threading.Tasks;
using Rendania.Controller;
using Rendania.Services.Twitch;
using UnityEngine;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>Two starts on one folder: the first logs in through the options' Twitch tab, the second logs in with the stored token and logs out.</summary>
    public class TwitchLoginRuns
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-twitch-").FullName;
        public readonly string First, Second;

        public TwitchLoginRuns()
        {
            First = HostRun.Start(Folder, "click OptionsButton", "click TwitchButton", "click LoginButton", "wait 1").output;
            Second = HostRun.Start(Folder, "click OptionsButton", "click TwitchButton", "click LogoutButton").output;
        }
    }

    public class TwitchLoginTests : IClassFixture<TwitchLoginRuns>
    {
        readonly TwitchLoginRuns runs;
        public TwitchLoginTests(TwitchLoginRuns runs) => this.runs = runs;

        [Fact]
        public void A_login_is_stored_for_the_next_start_until_the_player_logs_out()
        {
            Assert.Contains("OpenURL: http://localhost:8080/oauth2/authorize", runs.First);
            Assert.Contains("COMPLETED BROADCASTER!. USER: 1 : Streamer", runs.First);
            Assert.Contains("Chat connection completed", runs.First);
            Assert.DoesNotContain("OpenURL", runs.Second);
            Assert.Contains("COMPLETED BROADCASTER!. USER: 1 : Streamer", runs.Second);
            Assert.DoesNotContain("TwitchToken", File.ReadAllText(Path.Combine(runs.Folder, "PlayerPrefs.json")));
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
            Twitch.ErrorTask.Value.decision = Services.Twitch.Networking.TwitchErrorDecision.Logout;
            Twitch.ErrorTask.Value.completionSource.TrySetResult();
            Assert.True(Run(() => Twitch.ErrorTask.Value == null));
            Assert.False(Twitch.IsLoggedIn.Value);
            Assert.Equal(ChatConnectionStatus.None, Twitch.GetChatStatus());
        }

        [Fact]
        public void Chat_votes_decide_a_world_map_poll_and_a_vote_after_its_end_is_not_counted()
        {
            LogIn();
            using var ann = new Viewer(server, "ann");
            using var bob = new Viewer(server, "bob");
            using var cy = new Viewer(server, "cy");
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
        public void Chat_commands_get_help_and_join_and_leave_a_faction()
        {
            LogIn();
            var town = MainController.Instance.Settings.twitchConfig.townFaction;
            using var ann = new Viewer(server, "ann");
            ann.Say("!help");
            Assert.True(Run(() => ann.Heard("Join the town with !town")));
            ann.Say("!town");
            Assert.True(Run(() => App.TwitchChattersService.IsInTeam("ann", town)));
            ann.Say("!leave");
            Assert.True(Run(() => !App.TwitchChattersService.IsInAnyTeam("ann")));
        }

        /// <summary>A viewer in the broadcaster's chat, as an IRC client joins it.</summary>
        sealed class Viewer : IDisposable
        {
            readonly TcpClient tcp;
            readonly StreamWriter writer;
            readonly List<string> lines = new();

            public Viewer(global::Twitch.TwitchServer server, string name)
            {
                tcp = new TcpClient("127.0.0.1", server.ChatPort);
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

            public bool Heard(string part)
            {
                lock (lines) return lines.Exists(l => l.Contains(part));
            }

            public void Dispose() => tcp.Dispose();
        }
    }
}
