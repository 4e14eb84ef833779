/*
 * Twitch chat game contract in which chat users act as actors within a faction. Subjects report
 * actors added or removed and effects applied or removed, and a reactive flag says whether the
 * game is active. Callers can check whether a user may use an effect, apply it, kill an actor, and
 * look up actors by user or by faction.
 */
using Rendania.Model;
using Rendania.Model.Twitch;
using UniRx;

namespace Rendania.Services.Twitch {
  public interface ITwitchChatGameService : IGameService {
    Subject<ChatGameActorState> OnActorAdded { get; }
    Subject<ChatGameActorState> OnActorRemoved { get; }
    Subject<ChatGameActorState> OnEffectApplied { get; }
    Subject<ChatGameActorState> OnEffectRemoved { get; }
    ReactiveProperty<bool> IsChatGameActive { get; }
    bool IsActorOf(string user, TwitchFactionModel model);
    void ApplyEffect(string user, TwitchFactionModel faction, EffectModel effect);
    bool CanActorUse(string user, TwitchFactionModel faction, EffectModel effectModel);
    void KillActor(string user, TwitchFactionModel faction);
    ChatGameActorState GetActorFor(string user);
    ChatGameActorState[] GetActorsFor(TwitchFactionModel faction);
  }
}
