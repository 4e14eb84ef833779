/*
 * Registers a chatter into the faction whose join command the message equals, checking factions in
 * order and taking the first match. Chatters already in any team are refused.
 */
using Rendania.Model.Twitch;
using UnityEngine.Assertions;

namespace Rendania.Services.Twitch {
    public class JoinFactionProcessor : ChatProcessor {

        public override bool CanProcess(StreamMSG msg) => GetFactionFromCommand(msg) != null;

        protected override void OnExecute(StreamMSG msg) {
            TwitchChattersService.RegisterTo(msg.user, GetFactionFromCommand(msg));
        }

        protected override bool IsValidForUser(StreamMSG msg) => !TwitchChattersService.IsInAnyTeam(msg.user);

        TwitchFactionModel GetFactionFromCommand(StreamMSG msg) {
            foreach (var faction in GetFactions()) {
                if (IsMatch(msg, faction.joinCommand)) {
                    return faction;
                }
            }

            return null;
        }
    }
}
