/*
 * Console commands for testing TwitchService. CreatePoll awaits a poll with exactly three options
 * and a duration in seconds, then returns the result serialized to JSON. GetPollStatus calls the
 * service and uses nothing it returns. WriteToChat pushes a PRIVMSG message into OnChatMSG as if
 * it had come from chat.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Rendania.Services;
using Rendania.Services.Twitch;
using JetBrains.Annotations;
using QFSW.QC;
using UnityEngine;

// ReSharper disable Unity.PreferAddressByIdToGraphicsParams

namespace Rendania.Tools.Runtime
{
    public class TwitchRuntimeTools : Serviceable
    {
        [Command("twitch.createpoll")]
        public static async Task<string> CreatePoll(string title, string o1, string o2, string o3, int secDuration)
        {
            var poll = await TwitchService.CreatePoll(title, new[] {o1, o2, o3}, secDuration);
            var jsonString = JSON.ToJson(poll);
            return jsonString;
        }

        [Command("twitch.getpollstatus")]
        public static void GetPollStatus(string id)
        {
            TwitchService.GetPollStatus(id);
        }

        [Command("twitch.chatmsg")]
        public static void WriteToChat(string user, string msg)
        {
            // Subscribers to OnChatMSG receive this message through the same stream as messages
            // from chat.
            TwitchService.OnChatMSG.OnNext(new StreamMSG("PRIVMSG", user, msg));
        }
    }
}
