/*
 * Runs the chat game during a match. One TwitchChatActorsManager per configured Twitch faction
 * holds that faction's chat actors, and each public API call goes to the manager for the given
 * faction. Loading removes the effects recorded in the Twitch state, builds the managers, and
 * defers event wiring to a game-services loading callback. After that, every frame refreshes
 * IsChatGameActive. While the game is active and chat is connected, the managers are updated and
 * "!" messages go to the first matching processor. Turning the chat game off or logging out
 * notifies every manager and removes the recorded effects again.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.Twitch;
using UniRx;

namespace Rendania.Services.Twitch
{
    public class TwitchChatGameService : GameService, ITwitchChatGameService
    {
        private const string CommandChar = "!";
        /// <summary>
        /// Keyed by faction and filled once in PrepareManagers, so a faction missing from the
        /// settings has no manager and the indexer lookups for it throw.
        /// </summary>
        private readonly Dictionary<TwitchFactionModel, TwitchChatActorsManager> managers = new();

        /// <summary>
        /// FindProcessorFor searches this array in order, so an earlier entry wins when several
        /// processors can handle the same message.
        /// </summary>
        private static readonly ChatProcessor[] processors =
            new ChatProcessor[]
            {
                new ActorEffectProcessor()
            };

        public Subject<ChatGameActorState> OnActorAdded { get; } = new();
        public Subject<ChatGameActorState> OnActorRemoved { get; } = new();
        public Subject<ChatGameActorState> OnEffectApplied { get; } = new();
        public Subject<ChatGameActorState> OnEffectRemoved { get; } = new();

        public ReactiveProperty<bool> IsChatGameActive { get; } = new();

        protected override IService[] GetDependencies()
        {
            return new IService[]
            {
                Serviceable.HostilityService,
                Serviceable.EffectsService,
                Serviceable.ResolveService,
                Serviceable.MapGenerationService,
            };
        }

        protected override UniTask OnLoading()
        {
            ClearOldEffects();
            PrepareManagers();

            Serviceable.GameServices.AddLoadingCallback(PrepareForEvents);

            return base.OnLoading();
        }

        private void PrepareManagers()
        {
            foreach (var faction in Serviceable.Settings.twitchFactions)
            {
                // Dictionary.Add throws if the settings list the same faction twice; each manager
                // is handed this service's destroyDisposables.
                managers.Add(faction, new TwitchChatActorsManager(faction, destroyDisposables));
            }
        }

        private void ClearOldEffects()
        {
            foreach (var activeChatGameEffect in Serviceable.StateService.Twitch.activeEffects)
            {
                // Each recorded name is resolved to its effect model and removed with no effect
                // context. The list is emptied after the loop, so the next call does not try to
                // remove the same effects again.
                Serviceable.Settings.GetEffect(activeChatGameEffect).Remove(EffectContextType.None);
            }

            Serviceable.StateService.Twitch.activeEffects.Clear();
        }

        private void PrepareForEvents()
        {
            // Runs every frame whatever the state, so IsChatGameActive keeps tracking
            // TwitchChatService.IsChatActive even while ShouldUpdate is false.
            Serviceable.RXService.EveryUpdate().Subscribe(_ => UpdateProperties()).AddTo(destroyDisposables);
            Serviceable.RXService.EveryUpdate().Where(_ => ShouldUpdate()).Subscribe(_ => Update()).AddTo(destroyDisposables);
            Serviceable.TwitchService.OnChatMSG.Where(_ => ShouldUpdate()).Subscribe(ProcessMSG).AddTo(destroyDisposables);
            // SkipLatestValueOnSubscribe ignores the value current at subscription, so only a
            // later change to false triggers the disable; being already disabled at load does
            // nothing here.
            Serviceable.TwitchPrefsService.ChatGameEnabled.SkipLatestValueOnSubscribe().Where(value => !value)
                .Subscribe(_ => OnChatGameDisabled()).AddTo(destroyDisposables);
            Serviceable.TwitchService.IsLoggedIn.SkipLatestValueOnSubscribe().Where(value => !value)
                .Subscribe(_ => OnChatGameDisabled()).AddTo(destroyDisposables);
        }

        private void OnChatGameDisabled()
        {
            foreach (var chatGameManager in managers.Values) chatGameManager.OnChatGameDisabled();
            ClearOldEffects();
        }

        // NOTE: CHAT ---------------------------------------------------------

        private void ProcessMSG(StreamMSG msg)
        {
            // Messages without the "!" prefix are dropped before any processor is asked.
            if (!LooksLikeCommand(msg)) return;

            var processor = FindProcessorFor(msg);
            if (processor == null) return;

            processor.Execute(msg);
        }

        private ChatProcessor FindProcessorFor(StreamMSG msg)
        {
            foreach (var processor in processors) 
                if (processor.CanProcess(msg))
                    return processor;

            return null;
        }

        private bool LooksLikeCommand(StreamMSG msg)
        {
            return msg.content.StartsWith(CommandChar);
        }

        // NOTE: SERVICE ------------------------------------------------------

        private bool ShouldUpdate() => IsChatGameActive.Value && Serviceable.TwitchService.GetChatStatus() == ChatConnectionStatus.Connected;

        private void UpdateProperties()
        {
            // Copies TwitchChatService.IsChatActive: Twitch active, no tutorial, no local server,
            // and the chat game enabled in prefs.
            IsChatGameActive.Value = Serviceable.TwitchChatService.IsChatActive();
        }

        private void Update()
        {
            foreach (var manager in managers.Values) manager.Update();
        }

        // NOTE: API ----------------------------------------------------------

        private TwitchChatActorsManager GetManagerFor(TwitchFactionModel faction) => managers[faction];

        public bool IsActorOf(string user, TwitchFactionModel faction)
        {
            return GetManagerFor(faction).IsActor(user);
        }

        public void ApplyEffect(string user, TwitchFactionModel faction, EffectModel effect)
        {
            GetManagerFor(faction).ApplyEffect(user, effect);
        }

        public bool CanActorUse(string user, TwitchFactionModel faction, EffectModel effectModel)
        {
            return GetManagerFor(faction).CanActorUse(user, effectModel);
        }

        public void KillActor(string user, TwitchFactionModel faction)
        {
            GetManagerFor(faction).KillActor(user);
        }

        public ChatGameActorState GetActorFor(string user)
        {
            // Checks the managers in dictionary order and returns the user's actor from the first
            // manager that knows the user; returns null if none does.
            foreach (var manager in managers.Values)
                if (manager.IsActor(user))
                    return manager.GetActorFor(user);

            return null;
        }

        public ChatGameActorState[] GetActorsFor(TwitchFactionModel faction)
        {
            return GetManagerFor(faction).GetActors();
        }
    }
}
