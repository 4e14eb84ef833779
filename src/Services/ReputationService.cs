/*
 * Holds the run's reputation and reputation penalty in GameObjectivesState and mirrors both into
 * reactive properties for listeners. Every frame the penalty grows by a rate scaled by game time.
 * A grace timer runs down only while the penalty sits at its loss threshold. Gains are capped at
 * the win target and win the game unless the biome is sealed. Losing comes from the penalty with
 * an expired grace timer, from the villager count reaching zero, or from Abandon, and results and
 * changes are published through subjects.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using UniRx;
using UnityEngine;
using static Rendania.Constants;
using IService = Rendania.Services.IService;
using S = Rendania.Services.Serviceable;

namespace Rendania.Services {

public class ReputationService : GameService, IReputationService {

    public IObservable<bool>              OnGameResult             => gameResultSubject;
    public IObservable<ReputationChange>  OnReputationChanged      => reputationChangedSubject;
    public IObservable<ReputationChange>  OnReputationPenaltyChanged => reputationPenaltyChangedSubject;

    public ReactiveProperty<float> Reputation        { get; } = new();
    public ReactiveProperty<float> ReputationPenalty { get; } = new();

    private readonly Subject<bool>              gameResultSubject              = new();
    private readonly Subject<ReputationChange>  reputationChangedSubject       = new();
    private readonly Subject<ReputationChange>  reputationPenaltyChangedSubject = new();
    public GameObjectivesState State => S.StateService.GameObjectives;

    private BiomeReputationConfig Config => S.BiomeService.Reputation;

    private ConditionsState Conditions => S.StateService.Conditions;

    protected override IService[] GetDependencies() => new IService[] { S.StateService, S.BiomeService };

    protected override UniTask OnLoading() {
        SetUpUpdate();
        SetUpProperties();
        PrepareForEvents();

        return base.OnLoading();
    }

    private void SetUpUpdate() {
        S.RXService.EveryUpdate()
         .Subscribe(_ => Update())
         .AddTo(destroyDisposables);
    }

    private void SetUpProperties() {
        // Copies the stored values so listeners start from the state's numbers.
        Reputation.Value        = State.reputation;
        ReputationPenalty.Value = State.reputationPenalty;
    }

    private void PrepareForEvents() {
        // A loss once the villager count reaches zero, ignored after the game has ended.
        ObservableExtensions.Subscribe(S.VillagersService.OnVillagerRemoved.Where(_ => S.VillagersService.VillagerCount == 0 && !IsGameFinished()), _ => GameLost()).AddTo(destroyDisposables);
    }

    private void Update() {
        UpdateNegativePenalty();
    }

    private void UpdateNegativePenalty() {
        if (IsGameFinished()) return;

        // Per-frame accrual is the rate per second times game delta time; at a rate of 0 the call
        // only checks for loss.
        AddReputationPenalty(GetReputationPenaltyPerSec() * S.GameTimeService.DeltaTime,
                             ReputationChangeSource.Other,
                             false);
        // Runs after the loss check inside AddReputationPenalty, so an expired timer ends the game
        // on the following frame.
        UpdateGracePeriod();
    }

    public float GetPenaltyLeftToLoose() => GetReputationPenaltyToLoose() - ReputationPenalty.Value;

    public float GetReputationPenaltyPerSec() => GetBaseReputationPenaltyPerSec() * GetReputationPenaltySpeed();

    /// <summary>
    /// Example: base 0.5 per second with rate 1 and perk -0.2 gives a multiplier of 0.8, so 0.4 per
    /// second, unless the settings minimum is higher.
    /// </summary>
    private float GetReputationPenaltySpeed() =>
        Mathf.Max(S.Settings.minReputationSpeed,
                  S.StateService.GameObjectives.reputationPenaltyRate
                  + S.MetaStateService.Perks.reputationPenaltyBonusRate);

    public bool IsGameFinished() => State.hasWon || State.hasLost;

    public bool IsValidReputationGain(float amount) => amount > 0 && !IsGameFinished();

    public void AddReputationPoints(float amount, ReputationChangeSource type, string reason = null) {
        if (!IsValidReputationGain(amount)) return;

        // The per-source tally keeps the full amount even when the clamp absorbs part of it: at
        // 19.5 of 20, a gain of 2 adds 2 to the source but 0.5 to reputation.
        State.reputationSources[(int) type] += amount;
        State.reputation                    =  Mathf.Clamp(State.reputation + amount, 0, GetReputationToWin());
        Reputation.Value                    =  State.reputation;

        reputationChangedSubject.OnNext(new() {
            amount = amount,
            reason = reason,
            source = type
        });

        CheckForWin();
    }

    public void AddReputationPenalty(float amount, ReputationChangeSource type, bool force, string reason = null) {
        // A near-zero amount changes nothing but still checks for loss, which keeps that check
        // running each frame with no accrual.
        if (Mathf.Approximately(amount, 0)) {
            CheckForLoose();
            return;
        }

        // force lets a change through after the game has ended.
        if (!force && IsGameFinished())
            return;

        // Negative amounts lower the penalty; the result stays between 0 and the loss threshold.
        State.reputationPenalty = Mathf.Clamp(State.reputationPenalty + amount, 0, GetReputationPenaltyToLoose());
        ReputationPenalty.Value = State.reputationPenalty;

        reputationPenaltyChangedSubject.OnNext(new() {
            amount = amount,
            reason = reason,
            source = type
        });

        CheckForLoose();
    }

    public float GetReputationGainedFrom(ReputationChangeSource source) => State.reputationSources[(int) source];

    private void UpdateGracePeriod() {
        // Below the threshold the timer is refilled every frame; at the threshold it counts down,
        // so the penalty must stay there for the whole grace period.
        if (!HasReputationPenaltyToLoose()) {
            State.gracePeriodLeft = S.EffectsService.GetGracePeriod();
            return;
        }

        State.gracePeriodLeft -= S.GameTimeService.DeltaTime;
    }

    private void CheckForWin() {
        if (IsGameFinished()) return;
        // A sealed biome blocks winning by reputation, while ForceGameWin still reaches GameWon.
        if (!CanWinByReputation()) return;

        if (State.reputation >= GetReputationToWin())
            GameWon();
    }

    private void CheckForLoose() {
        if (IsGameFinished()) return;

        if (HasReputationPenaltyToLoose() && State.gracePeriodLeft <= 0)
            GameLost();
    }

    private bool CanWinByReputation() => !S.GameSealService.IsSealedBiome();

    public bool HasReputationPenaltyToLoose() => State.reputationPenalty >= GetReputationPenaltyToLoose();

    private void GameLost() {
        // The flag is set before notifying, so subscribers already see IsGameFinished as true.
        State.hasLost = true;
        S.StatsService.GameFinished(false);
        gameResultSubject.OnNext(false);
    }

    private void GameWon() {
        State.hasWon = true;
        S.StatsService.GameFinished(true);
        gameResultSubject.OnNext(true);
    }

    public void ForceGameWin() {
        if (State.finished) return;

        GameWon();
    }

    public void Abandon() => GameLost();

    public int GetReputationToWin() => Conditions.reputationToWin;

    public int GetReputationPenaltyToLoose() => Conditions.reputationPenaltyToLoose;

    public float GetBaseReputationPenaltyPerSec() => Conditions.reputationPenaltyPerSec;
}

/// <summary>
/// Payload for reputation and penalty change events; the service fills it by initializer, and the
/// constructor stores type as source.
/// </summary>
public struct ReputationChange {
    public float                amount;
    public string               reason;
    public ReputationChangeSource source;

    public ReputationChange(float amount, string reason, ReputationChangeSource type) {
        this.amount = amount;
        this.reason = reason;
        source      = type;
    }
}

}
