/*
 * Handles the general chat commands: help, and joining or leaving a faction. Each chat message
 * that arrives while IsChatActive holds and starts with "!" goes to the first processor whose
 * CanProcess accepts it. TwitchChatGameService reads IsChatActive each frame to decide whether its
 * own chat game runs.
 */
using Cysharp.Threading.Tasks;
using System.Linq;
using Rendania.Tutorial;
using UniRx;

namespace Rendania.Services.Twitch
{
    public class TwitchChatService : Service, ITwitchChatService
    {
        private const string CommandChar = "!";

        /// <summary>
        /// FirstOrDefault picks the first processor in this order that can process a message, so
        /// order sets priority.
        /// </summary>
        private static readonly ChatProcessor[] processors =
            new ChatProcessor[]
            {
                new HelpProcessor(),
                new JoinFactionProcessor(),
                new LeaveFactionProcessor(),
            };

        private Model.Configs.TwitchConfig Config => Serviceable.Settings.twitchConfig;

        // NOTE: LIFECYCLES ---------------------------------------------------

        protected override IService[] GetDependencies()
        {
            return new IService[]
            {
                Serviceable.TwitchService,
                Serviceable.TwitchChattersService,
            };
        }

        protected override UniTask OnLoading()
        {
            PrepareForEvents();

            return base.OnLoading();
        }

        private void PrepareForEvents()
        {
            // The filter is checked per message. A message that arrives during a tutorial or with
            // the chat game disabled is dropped, not queued.
            Serviceable.TwitchService.OnChatMSG.Where(_ => IsChatActive()).Subscribe(ProcessMSG).AddTo(destroyDisposables);
        }

        // NOTE: CHAT ---------------------------------------------------------

        public bool IsChatActive()
        {
            // All four conditions must hold. With UseLocalServer set, chat commands stay off even
            // when Twitch is active.
            return 
                Serviceable.TwitchService.IsActive() && 
                !IsAnyTutorial() && 
                !Config.UseLocalServer && 
                Serviceable.TwitchPrefsService.ChatGameEnabled.Value;
        }

        private void ProcessMSG(StreamMSG msg)
        {
            if (!LooksLikeCommand(msg)) return;

            var processor = FindProcessorFor(msg);
            if (processor == null) return;

            processor.Execute(msg);
        }

        private static bool LooksLikeCommand(StreamMSG msg)
        {
            return msg.content.StartsWith(CommandChar);
        }

        private static ChatProcessor FindProcessorFor(StreamMSG msg)
        {
            return processors.FirstOrDefault(p => p.CanProcess(msg));
        }

        private bool IsAnyTutorial()
        {
            if (Serviceable.MetaController == null || !Serviceable.MetaServices.Loaded) return false;
            // In a game only tutorials of the current biome count; outside a game, and while a game's
            // services (its biome) still load, any active tutorial does.
            return Serviceable.IsGameActive && Serviceable.GameServices.Loaded ? Serviceable.TutorialService.IsAnyTutorial(Serviceable.Biome) : Serviceable.TutorialService.IsActive();
        }
    }
}
