/*
 * Base for chat command handlers. CanProcess tells whether a message belongs to a subclass, and
 * Execute runs the subclass's OnExecute only after its IsValidForUser check passes, logging a
 * warning for senders who fail it.
 */
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Twitch;

namespace Rendania.Services.Twitch {
    [System.Serializable]
    public abstract class ChatProcessor : Serviceable {

        protected TwitchConfig Config => Settings.twitchConfig;

        public abstract bool CanProcess(StreamMSG msg);

        public void Execute(StreamMSG msg) {
            if (!IsValidForUser(msg)) {
                Log.Warning($"[TW][CHAT] {msg.user} have no right to use {msg.content}");
                return;
            }

            if (Config.ShouldLogInfo())
                Log.Info($"[TW][CHAT] Execute {GetType().Name} for {msg.user}");

            OnExecute(msg);
        }

        /// <summary>
        /// The whole message must equal the command text, localized or default depending on the
        /// preference, with no trimming or case folding.
        /// </summary>
        protected bool IsMatch(StreamMSG msg, LocaText loca) =>
            TwitchPrefsService.LocalizeChatCommands.Value
                ? msg.content == TextsService.GetLocaText(loca.key)
                : msg.content == TextsService.GetDefaultLocaText(loca.key);

        protected TwitchFactionModel[] GetFactions() => Settings.twitchFactions;

        protected abstract bool IsValidForUser(StreamMSG msg);

        protected abstract void OnExecute(StreamMSG msg);
    }
}
