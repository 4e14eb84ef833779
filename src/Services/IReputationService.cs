/*
 * Declares reputation and its penalty: two ReactiveProperty floats with change streams, int
 * thresholds to win and lose, penalty rates, source-tagged gains and penalties, and ending by
 * abandon or forced win.
 */
using System;
using UniRx;
using UnityEngine;


namespace Rendania.Services {
	public interface IReputationService : IGameService {
		IObservable<bool>             OnGameResult            { get; }
		IObservable<ReputationChange> OnReputationChanged     { get; }
		IObservable<ReputationChange> OnReputationPenaltyChanged { get; }

		ReactiveProperty<float> Reputation        { get; }
		ReactiveProperty<float> ReputationPenalty { get; }

		bool IsGameFinished();
		bool HasReputationPenaltyToLoose();
		float GetPenaltyLeftToLoose();
		float GetReputationPenaltyPerSec();

		bool IsValidReputationGain( float amount );
		float GetReputationGainedFrom( ReputationChangeSource source );
		void AddReputationPoints( float   amount, ReputationChangeSource source, string reason = null );
		/// <summary>
		/// Unlike AddReputationPoints, this takes a force flag before the optional reason, so
		/// positional callers must supply it.
		/// </summary>
		void AddReputationPenalty( float  amount, ReputationChangeSource source, bool    force, string reason = null );

		int GetReputationToWin();
		int GetReputationPenaltyToLoose();
		float GetBaseReputationPenaltyPerSec();
		void Abandon();
		void ForceGameWin();
	}
}
