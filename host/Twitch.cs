// The start (host/): the stand-in streaming service (stubs/Twitch/), started beside the game when TwitchConfig is
// active, where the config points (its API's port and its chat port); and, in scene 0, the options popup's tabs as far
// as its Twitch tab: TwitchContent holds TwitchOptionsPanel with the fields that its code uses; the question
// about failed requests (TwitchErrorPopup, kept across scenes); in scene 1, the chat game's faction views.
using System;
using System.IO;
using System.Collections.Generic;
using Rendania.Controller.Twitch;
using Rendania.Model.Configs;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.Popups;
using Rendania.View.Popups.GameMenu;
using Rendania.View.UI;
using TMPro;
using Twitch;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Rendania.Host
{
    public static partial class Program
    {
        /// <summary>The stand-in at the config's addresses; null when the config is off or its ports are taken.</summary>
        public static TwitchServer StartTwitch()
        {
            var config = Resources.Load<TwitchConfig>("Configs/TwitchConfig");
            if (config == null || !config.isActive) return null;
            try
            {
                var server = new TwitchServer(config.clientId, config.clientSecret, "Streamer", new Uri(config.twitchAPIUrl).Port, config.chatPort,
                    Path.Combine(Application.persistentDataPath, "TwitchStandIn.json"));
                // the token exchange's address, which TwitchAuth names itself (src/Services/TwitchAuth.cs:81, :103)
                UnityWebRequest.hosts["https://id.twitch.tv/"] = $"http://localhost:{server.HttpPort}/";
                Console.WriteLine($"Twitch stand-in: http://localhost:{server.HttpPort}/, chat 127.0.0.1:{server.ChatPort}");
                return server;
            }
            catch (Exception e)
            {
                Console.WriteLine("Twitch stand-in not started: " + e.Message);
                return null;
            }
        }

        static void TwitchContent(GameObject content)
        {
            var panel = content.AddComponent<TwitchOptionsPanel>();
            var sections = Child(Child(Child(content, "Scroll View"), "Viewport"), "Content");
            var auth = Child(sections, "AuthSection");
            var authIn = Child(sections, "AuthInSection");
            var general = Child(sections, "GeneralSection");
            var polls = Child(sections, "PollsSection");
            var chat = Child(sections, "ChatGameSection");
            Set(panel, "loginContent", auth);
            Set(panel, "logoutContent", authIn);
            Set(panel, "generalContent", general);
            Set(panel, "chatGameContent", chat);
            Set(panel, "pollsContent", polls);
            Set(panel, "pollsLockedContent", Child(polls, "LockedBlend"));
            Set(panel, "loginButton", Child(auth, "LoginButton").AddComponent<Button>());
            Set(panel, "logoutButton", Child(authIn, "LogoutButton").AddComponent<Button>());
            Set(panel, "resetButton", Child(Child(content, "Buttons"), "Reset").AddComponent<Button>());
            Set(panel, "userDisplayName", Child(Child(general, "User"), "Value").AddComponent<TextMeshProUGUI>());
            Set(panel, "AutoLogin", Toggle(general, "AutoLogin"));
            Set(panel, "ChannelPointsVotingEnabled", Toggle(polls, "ChannelPointsVotingEnabled"));
            foreach (var field in new[] { "ChannelPointPerVote", "PollsSecDuration" })
                Set(panel, field, Field(polls, field));
            foreach (var mode in new[] { "CornerstonesPollMode", "BlueprintsPollMode", "OrdersPollMode", "NewcomersPollMode", "CaravanPollMode" })
            {
                var go = Child(polls, mode);
                var dropdown = go.AddComponent<PollModeDropdown>();
                Set(dropdown, "dropdown", go.AddComponent<TMP_Dropdown>());
                Set(dropdown, "tooltipTrigger", go.AddComponent<SimpleTooltipRemoteTrigger>());
                Set(panel, mode, dropdown);
            }
            foreach (var field in new[] { "ChatActorCooldownOnDeath", "ChatActionCooldown" })
                Set(panel, field, Field(chat, field));
            foreach (var toggle in new[] { "ForestFactionEnabled", "TownFactionEnabled", "LocalizeChatCommands" })
                Set(panel, toggle, Toggle(chat, toggle));
            var toggleButton = Toggle(chat, "ChatGameEnabled");
            var chatGame = toggleButton.gameObject;
            var chatToggle = chatGame.AddComponent<TwitchChatGameToggle>();
            Set(chatToggle, "toggle", toggleButton);
            Set(chatToggle, "button", Child(chatGame, "Button"));
            Set(chatToggle, "statusText", Child(chatGame, "Status").AddComponent<TextMeshProUGUI>());
            Set(panel, "ChatGameToggle", chatToggle);
        }

        // ---- scene 0, kept across scenes: requests that ran out of tries, to retry or log out ----
        static void TwitchErrorQuestion(GameObject popups)
        {
            var popup = Question<TwitchErrorPopup>(popups, out var content);
            Set(popup, "retryButton", Child(content, "Retry").AddComponent<Button>());
            Set(popup, "logoutButton", Child(content, "Logout").AddComponent<Button>());
            Set(popup, "descText", Child(content, "Desc").AddComponent<TextMeshProUGUI>());
        }

        // ---- scene 1: the viewers of the town on villagers, those of the forest on name plates over glades ----
        static void TwitchFactionViews(GameObject game)
        {
            Child(game, "TownFactionController").AddComponent<TownFactionController>();
            var forest = Child(game, "ForestFactionController").AddComponent<ForestFactionController>();
            var plate = Child(forest.gameObject, "NamePlate").AddComponent<ForestFactionNamePlate>();
            Set(plate, "text", Child(plate.gameObject, "Text").AddComponent<TextMeshProUGUI>());
            plate.gameObject.SetActive(false);
            Set(forest, "namePlates", new List<ForestFactionNamePlate> { plate });
        }

        static ReactiveInputFieldInt Field(GameObject parent, string name)
        {
            var go = Child(parent, name);
            var field = go.AddComponent<ReactiveInputFieldInt>();
            Set(field, "inputField", go.AddComponent<TMP_InputField>());
            return field;
        }
    }
}
