/*
 * Twitch settings contract in which each preference is a UniRx ReactiveProperty that holds its
 * current value and notifies subscribers when it changes. Save and Reset act on the whole set, and
 * OnPrefsReset is a separate stream. Faction checks map a faction model to its enabled property.
 */
using Rendania.Model.Twitch;
using UniRx;

namespace Rendania.Services.Twitch {
  public interface ITwitchPrefsService : IService {
    Subject<Unit> OnPrefsReset { get; }
    
    ReactiveProperty<bool> AutoLogin { get; }
    ReactiveProperty<bool> ChannelPointsVotingEnabled { get; }
    ReactiveProperty<int> ChannelPointPerVote { get; }
    ReactiveProperty<int> PollsSecDuration { get; }
    /// <summary>
    /// Each pick type has its own poll mode: cornerstones, blueprints, orders, newcomers and
    /// caravans.
    /// </summary>
    ReactiveProperty<TwitchPollMode> CornerstonesPollMode { get; }
    ReactiveProperty<TwitchPollMode> BlueprintsPollMode { get; }
    ReactiveProperty<TwitchPollMode> OrdersPollMode { get; }
    ReactiveProperty<TwitchPollMode> NewcomersPollMode { get; }
    ReactiveProperty<TwitchPollMode> CaravanPollMode { get; }
    ReactiveProperty<bool> ChatGameEnabled { get; }
    ReactiveProperty<bool> ForestFactionEnabled { get; }
    ReactiveProperty<bool> TownFactionEnabled { get; }
    ReactiveProperty<bool> LocalizeChatCommands { get; }
    ReactiveProperty<int> ChatActorCooldownOnDeath { get; }
    ReactiveProperty<int> ChatActionCooldown { get; }

    void Save();
    void Reset();
    bool IsFactionActive(TwitchFactionModel faction);
    ReactiveProperty<bool> GetEnabledPropertyFor(TwitchFactionModel faction);
  }
}
