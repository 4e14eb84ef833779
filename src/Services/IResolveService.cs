/*
 * Declares villager resolve: a global value and values keyed by race string, resolve effects
 * applied globally, per race or per villager, race leaving, favoring a race with a cooldown,
 * reputation gain from resolve, and preview calls for effects.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Rendania.Characters.Villagers;
using Rendania.Model;

namespace Rendania.Services {
	public interface IResolveService : IGameService {
		/// <summary>
		/// Emits Unit, so subscribers learn only that something changed and must query the getters
		/// for values.
		/// </summary>
		IObservable<Unit> OnResolveChanged { get; }

		/// <summary>
		/// A Subject of strings, so holders can subscribe and also push values with OnNext.
		/// </summary>
		Subject<string> OnRaceFavored { get; }

		/// <summary>
		/// Outer keys are strings; each inner map holds an int per ResolveEffectModel. The explicit
		/// public matches the default for interface members.
		/// </summary>
		public Dictionary<string, Dictionary<ResolveEffectModel, int>> Effects { get; }

		/// <summary>
		/// Global and race variants come in pairs here and below, such as AddGlobalEffect with
		/// AddRaceEffect; SetRaceResolve has no global counterpart.
		/// </summary>
		void ChangeGlobalResolve( float amount );
		void ChangeRaceResolve( string   race, float amount );
		void SetRaceResolve( string      race, float amount );
		float GetResolve();
		float GetResolveFor( string              race );
		/// <summary>
		/// Int counterpart of GetResolveFor, as GetRoundedAverageResolveImpact is of
		/// GetAverageResolveImpact.
		/// </summary>
		int GetRoundedResolveFor( string         race );
		int GetRawChangeFor( string              race );
		int GetTargetResolveFor( string          race );
		int PreviewTargetResolveFor( string      race );
		float GetReputationGainFor( string       race );
		int GetMinResolveForReputation( string   race );
		float GetRawResolveChangeFor( string     race, bool positive );
		float GetLeavingProgress( string         race );
		float GetLeavingTimeLeft( string         race );
		int GetAmountOfFulfilled( NeedModel      need );
		int GetAmountOfImpacted( string          race, ResolveEffectModel effect );
		int GetAmountOfNotImpacted( string       race, ResolveEffectModel effect );
		float GetAverageResolveImpact( string    race, ResolveEffectModel effect );
		int GetRoundedAverageResolveImpact( string      race, ResolveEffectModel effect );
		int GetOthersImpact( string              race, bool                               positive );
		/// <summary>
		/// Takes an affected count from the caller instead of a race, unlike the neighbouring
		/// impact queries.
		/// </summary>
		bool ShouldDisplayAsOther( ResolveEffectModel effect, int affected,
			bool                                       positive );

		void AddGlobalEffect( ResolveEffectModel effect );
		void RemoveGlobalEffect( ResolveEffectModel effect );
		int GetGlobalEffectStacks( ResolveEffectModel  effect );
		int GetRaceEffectStacks( string                race, ResolveEffectModel effect );
		void AddRaceEffect( string                     race, ResolveEffectModel effect );
		void RemoveRaceEffect( string                  race, ResolveEffectModel effect );
		void Leave( string                             race );
		bool IsRaceLeaving( string                     race );
		bool WillRaceLeave( string                     race );
		bool IsAnyFavored();
		bool IsFavored( string race );
		void FavorRace( string race );
		void StopFavoringRace();
		bool IsFavoringOnCooldown();
		float GetFavorCooldownLeft();
		float GetDisplayableReputationChange();
		float GetDisplayableReputationChange( string race );
		bool IsRaceReputationSource( string race );
		/// <summary>
		/// Per-villager calls, beside the global and race-level effect calls above.
		/// </summary>
		void EffectAdded( Villager villager, ResolveEffectModel effect );
		void EffectRemoved( Villager villager, ResolveEffectModel effect );
		void ChangeGlobalEffectPreview( int resolve );
		void ChangeRaceEffectPreview( string race, int resolve );
	}
}
