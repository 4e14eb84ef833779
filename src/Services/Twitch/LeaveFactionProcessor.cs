/*
 * Unregisters the sender from its team on the leave command, but only when the sender is in a
 * team.
 */
using UnityEngine.Assertions;

namespace Rendania.Services.Twitch {
    public class LeaveFactionProcessor : ChatProcessor {

        public override bool CanProcess(StreamMSG msg) => IsMatch(msg, Config.leaveFactionCommand);

        protected override void OnExecute(StreamMSG msg) {
            TwitchChattersService.Unregister(msg.user);
        }

        protected override bool IsValidForUser(StreamMSG msg) => TwitchChattersService.IsInAnyTeam(msg.user);
    }
}
