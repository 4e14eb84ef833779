/*
 * Answers the help command with a chat message that fits which factions are enabled, at most once
 * per configured cooldown kept in TwitchService.LastHelpResponse.
 */
using UnityEngine.Assertions;

namespace Rendania.Services.Twitch {
    public class HelpProcessor : ChatProcessor {

        public override bool CanProcess(StreamMSG msg) => IsMatch(msg, Config.helpCommand) && AnyFactionActive();

        bool AnyFactionActive() => TwitchPrefsService.ForestFactionEnabled.Value || TwitchPrefsService.TownFactionEnabled.Value;

        protected override void OnExecute(StreamMSG msg) {
            // Stored before writing, so any help request within the cooldown is refused by
            // IsValidForUser.
            TwitchService.LastHelpResponse = TimeService.Time;
            TwitchService.WriteToChat(GetResponse());
        }

        string GetResponse() {
            return GetTextByFlag(
                GetResponseKey(),
                !TwitchPrefsService.LocalizeChatCommands.Value,
                GetCooldownInSec()
            );
        }

        string GetResponseKey() {
            var forest = TwitchPrefsService.ForestFactionEnabled.Value;
            var town = TwitchPrefsService.TownFactionEnabled.Value;
            if (forest && town) {
                return Settings.twitchConfig.chatHelpResponse.key;
            }
            
            // Both factions off never gets here because CanProcess needs one enabled, so this
            // branch means only town is on.
            if (!forest) {
                return Settings.twitchConfig.chatHelpResponseOnlyTown.key;
            }
            
            return Settings.twitchConfig.chatHelpResponseOnlyForest.key;
        }

        /// <summary>
        /// Converts the millisecond setting to whole seconds for the text, e.g. 30000 gives 30.
        /// </summary>
        int GetCooldownInSec() => (Config.helpResponseCooldownMs / 1000f).RoundToInt();

        protected override bool IsValidForUser(StreamMSG msg) => !IsOnCooldown();

        bool IsOnCooldown() => TimeService.Time < TwitchService.LastHelpResponse + Config.helpResponseCooldownMs;
    }
}
