/*
 * Keeps a fixed number of actor spots for one faction and fills them from that faction's chat
 * team. Each Update collects actors to kick, works out how many spots are open and how many
 * representations remain, picks new users, then replaces, removes or adds actors with one chat
 * message per change. Effects applied by actors are mirrored into the shared active effects list,
 * and every add, removal or effect change is published through TwitchChatGameService subjects.
 * Disabling the faction or the chat game clears every occupied spot without taking users out of
 * their team.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Twitch;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services.Twitch {
    public partial class TwitchChatActorsManager : Serviceable {
        readonly TwitchFactionModel faction;
        /// <summary>
        /// Sized once to actorsPerTeam; spots are reused by setting and clearing their user rather
        /// than being replaced.
        /// </summary>
        readonly ChatGameActorState[] actors;

        /// <summary>
        /// Reused by GetActorsToRemove on every Update, so a returned list is only valid until the
        /// next call.
        /// </summary>
        readonly List<ChatGameActorState> actorsToRemoveCache = new List<ChatGameActorState>();
        /// <summary>
        /// Every user ever added, in order of addition and with repeats; FindNewActors sorts by the
        /// last index so never-picked or long-ago-picked users come first.
        /// </summary>
        readonly List<string> lastUsers = new List<string>();


        List<string> ActiveEffects => StateService.Twitch.activeEffects;

        TwitchConfig Config => Settings.twitchConfig;

        public TwitchChatActorsManager(TwitchFactionModel faction, CompositeDisposable disposables) {
            this.faction = faction;
            this.actors = CreateActors(faction);
            PrepareForEvents(faction, disposables);
        }

        void PrepareForEvents(TwitchFactionModel faction, CompositeDisposable disposables) {
            // Only a change to false clears the spots; when the faction is enabled again, Update
            // refills them.
            TwitchPrefsService
                .GetEnabledPropertyFor(faction)
                .Where(value => value is false)
                .Subscribe(_ => OnFactionDisabled())
                .AddTo(disposables);
        }

        void OnFactionDisabled() {
            foreach (var actor in actors) {
                if (actor.user.IsNotNone()) {
                    RemoveActor(actor, removeFromFaction: false);
                }
            }
        }

        ChatGameActorState[] CreateActors(TwitchFactionModel faction) {
            var actors = new ChatGameActorState[Config.actorsPerTeam];
            for (var i = 0; i < actors.Length; i++) {
                actors[i] = new ChatGameActorState { faction = faction };
            }

            return actors;
        }

        public bool IsActor(string user) => user.IsNotNone() && actors.Any(a => a.user == user);

        public ChatGameActorState GetActorFor(string user) {
            Assert.IsTrue(IsActor(user), $"Can't find actor for {user} in {faction.Name}");
            return actors.First(a => a.user == user);
        }

        public bool CanActorUse(string user, EffectModel effect) {
            return IsActor(user) 
                && !IsOnCooldown(user) 
                && !IsApplyingEffect(user, effect);
        }

        bool IsApplyingEffect(string user, EffectModel effect) => GetActorFor(user).activeEffect == effect;

        /// <summary>
        /// The cooldown preference is multiplied by 1000, e.g. 10 gives 10000, and added to the
        /// actor's last action time.
        /// </summary>
        bool IsOnCooldown(string user) => TimeService.Time < GetActorFor(user).lastAction + GetActionCooldownMs();

        long GetActionCooldownMs() => TwitchPrefsService.ChatActionCooldown.Value * 1000;

        public void ApplyEffect(string user, EffectModel effect) {
            var actor = GetActorFor(user);
            // Any earlier effect of this actor is removed first, so one actor holds at most one
            // effect.
            RemoveActiveEffect(actor);

            actor.activeEffect = effect;
            actor.activeEffect.Apply();
            ActiveEffects.Add(actor.activeEffect.Name);

            actor.lastAction = TimeService.Time;
            
            TwitchChatGameService.OnEffectApplied.OnNext(actor);
        }

        public void RemoveActiveEffect(ChatGameActorState actor) {
            if (actor.activeEffect == null) {
                return;
            }
            
            var effect = actor.activeEffect;
            actor.activeEffect = null;
            effect.Remove();
            // List.Remove drops only the first equal name, so two actors with effects of the same
            // name each keep their own entry.
            ActiveEffects.Remove(effect.Name);
            TwitchChatGameService.OnEffectRemoved.OnNext(actor);
        }

        /// <summary>
        /// Counts spots that can't take a new user: occupied, on death cooldown, or in a disabled
        /// faction. With 3 spots of which 1 can be filled, this gives 2.
        /// </summary>
        int CoundFilledSpots() => actors.Length - actors.Count(CanBeFilled);

        bool CanBeFilled(ChatGameActorState actor) {
            if (!TwitchPrefsService.GetEnabledPropertyFor(actor.faction).Value) {
                return false;
            }

            return actor.user.IsNone() && GameTime > actor.spotCooldownUntil;
        }

        int CountActors() => actors.Count(a => a.user.IsNotNone());

        public void Update() {
            var toRemove = GetActorsToRemove();
            UpdateActors(toRemove);
        }

        void UpdateActors(List<ChatGameActorState> toRemove) {
            var actorsToAdd = CalculateActorsToAdd(toRemove);

            if (actorsToAdd <= 0 && toRemove.Count <= 0)
                return;

            // The kicked count is passed on because their spots and representations free up once
            // they are removed.
            var newActors = FindNewActors(actorsToAdd, toRemove.Count);
            var anyLeft = toRemove.Count > 0;
            var anyJoined = newActors != null && newActors.Count > 0;

            if (anyJoined && anyLeft) {
                ReplaceActors(toRemove, newActors);
            }
            else if (anyLeft) {
                Remove(toRemove);
            }
            else if (anyJoined) {
                AddActors(newActors);
            }
        }

        /// <summary>
        /// Equals the fillable spots plus the kicked ones, e.g. 3 spots, 1 fillable and 1 to kick
        /// give 3 - 2 + 1 = 2.
        /// </summary>
        int CalculateActorsToAdd(List<ChatGameActorState> toRemove) => Config.actorsPerTeam - CoundFilledSpots() + toRemove.Count;

        void Remove(List<ChatGameActorState> toRemove) {
            // The message is built before removal because GetLeftMsgFor reads each actor's user,
            // which RemoveActor clears.
            TwitchService.WriteToChat(GetTextByFlag(faction.removedMsg.key, ShouldUseDefaultLoca(), GetLeftMsgFor(toRemove)));

            foreach (var actor in toRemove) {
                RemoveActor(actor, removeFromFaction: true);
            }
        }

        void RemoveActor(ChatGameActorState actor, bool removeFromFaction) {
            if (Config.ShouldLogDebug())
                Log.Info($"[TW][CHAT] Remove {actor.user} from {actor.faction.Name}");

            var user = actor.user;
            // The user is kept in a local so it can still be unregistered after the spot is
            // cleared; listeners of OnActorRemoved see the spot with no user.
            actor.user = null;
            RemoveActiveEffect(actor);
            TwitchChatGameService.OnActorRemoved.OnNext(actor);

            if (removeFromFaction) {
                TwitchChattersService.Unregister(user);
            }
        }

        public void KillActor(string user) {
            Assert.IsTrue(IsActor(user));

            var actor = GetActorFor(user);
            
            TwitchService.WriteToChat(
                GetTextByFlag(faction.killedMsg.key, ShouldUseDefaultLoca(), actor.user, TwitchPrefsService.ChatActorCooldownOnDeath.Value)
            );
            
            // Keeps CanBeFilled false for this spot until game time passes the death cooldown; the
            // user stays in the team.
            actor.spotCooldownUntil = GameTime + TwitchPrefsService.ChatActorCooldownOnDeath.Value;
            RemoveActor(actor, removeFromFaction: false);
        }

        void AddActor(string user) {
            // Takes the first fillable spot; First throws when none is left, and FindNewActors
            // takes no more users than CalculateActorsToAdd counted.
            SetActor(user, actors.First(CanBeFilled));
        }

        void SetActor(string user, ChatGameActorState actor) {
            if (Config.ShouldLogDebug())
                Log.Info($"[TW][CHAT] Add actor {user} to {actor.faction.Name}");

            actor.user = user;
            actor.addedTime = TimeService.Time;

            lastUsers.Add(user);
            TwitchChatGameService.OnActorAdded.OnNext(actor);
        }

        void ReplaceActors(List<ChatGameActorState> toRemove, List<string> newActors) {
            TwitchService.WriteToChat(
                GetTextByFlag(faction.replacedMsg.key, ShouldUseDefaultLoca(), string.Join(", ", newActors), GetLeftMsgFor(toRemove))
            );

            // Removal runs before adding so the kicked spots are free when AddActor looks for one.
            foreach (var actor in toRemove) {
                RemoveActor(actor, removeFromFaction: true);
            }

            foreach (var user in newActors) {
                AddActor(user);
            }
        }

        void AddActors(List<string> newActors) {
            TwitchService.WriteToChat(
                GetTextByFlag(faction.joinMsg.key, ShouldUseDefaultLoca(), string.Join(", ", newActors))
            );

            foreach (var user in newActors) {
                AddActor(user);
            }
        }

        string GetLeftMsgFor(List<ChatGameActorState> actors) {
            var sb = new System.Text.StringBuilder();
            foreach (var a in actors) {
                sb.Append(a.user + " (" + GetLeavingLabel(a) + ")");
                if (a != actors.Last()) {
                    sb.Append(", ");
                }
            }

            return sb.ToString();
        }

        string GetLeavingLabel(ChatGameActorState actor) => IsInactive(actor)
            ? GetTextByFlag(Config.actorInactiveLabel.key, ShouldUseDefaultLoca())
            : GetTextByFlag(Config.actorDisconnectedLabel.key, ShouldUseDefaultLoca());

        /// <summary>
        /// Representations left for new actors: villagers when the faction needs them, else
        /// dangerous glades, plus the kicked ones, minus current actors; e.g. 4 villagers, 3 actors
        /// and 1 kicked give 2.
        /// </summary>
        int GetFreeRepresentations(int removed) => 
            (faction.requiresVillager
                ? VillagersService.Villagers.Count
                : GladesService.Glades.Count(GladesService.IsDangerous)
            ) + removed - CountActors();

        /// <summary>
        /// Team members who are no actors yet, those never added first and then the ones added
        /// longest ago, no more than the free slots and representations allow.
        /// </summary>
        List<string> FindNewActors(int amount, int removed) {
            // Takes the smaller of open spots and free representations; zero or less returns null,
            // which UpdateActors treats as nobody joining.
            var count = Mathf.Min(amount, GetFreeRepresentations(removed));
            if (count <= 0)
                return null;

            return GetEntireFaction()
                .Where(IsNotActor)
                .OrderBy(user => lastUsers.LastIndexOf(user))
                .Take(count)
                .ToList();
        }

        List<ChatGameActorState> GetActorsToRemove() {
            actorsToRemoveCache.Clear();
            foreach (var actor in actors) {
                // Empty spots are skipped. An actor is kicked when it has left the faction's team,
                // or when it has held no effect for longer than timeToKickInactiveMs since being
                // added.
                if (actor.user.IsNotNone() && ShouldKick(actor)) {
                    actorsToRemoveCache.Add(actor);
                }
            }

            return actorsToRemoveCache;
        }

        bool ShouldKick(ChatGameActorState actor) => !TwitchChattersService.IsInTeam(actor.user, faction) || IsInactive(actor);

        bool IsInactive(ChatGameActorState actor) => actor.activeEffect == null && TimeService.Time > actor.addedTime + Config.timeToKickInactiveMs;

        List<string> GetEntireFaction() => TwitchChattersService.GetTeamFor(faction);

        public ChatGameActorState[] GetActors() => actors;

        public void OnChatGameDisabled() {
            foreach (var actor in actors) {
                if (actor.user.IsNotNone()) {
                    RemoveActor(actor, removeFromFaction: false);
                }
            }
        }

        bool ShouldUseDefaultLoca() => !TwitchPrefsService.LocalizeChatCommands.Value;

        bool IsNotActor(string user) => !IsActor(user);
    }
}
