/*
 * Declares race queries: the full array, the revealed list, a random pick, presence, missing and
 * revealed checks by model, tag or name, per-race panel toggles and workplace icons.
 */
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Buildings;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;
using System.Collections.Generic;


namespace Rendania.Services {
	public interface IRacesService : IGameService {
		Subject<RaceModel> OnRaceRevealed { get; }

		RaceModel[] Races { get; }

		/// <summary>
		/// Holds RaceModel objects, while GetRevealedRaces below returns strings.
		/// </summary>
		List<RaceModel> ReaveledRaces { get; }

		RaceModel GetRandom();
		bool HasRace( RaceModel model );
		bool HasRace( string    race );
		bool IsMissing( RaceModel model );
		bool IsMissing( string    race );
		bool IsRevealed( RaceModel model );
		bool IsRevealed( ModelTag tag );
		bool IsRevealed( string    race );

		bool IsPanelEnabledFor( RaceModel race );
		void SetPanelEnabled( RaceModel   race );
		void SetPanelDisabled( RaceModel  race );

		Sprite GetIconFor( WorkplaceModel workplace );

		List<string> GetRevealedRaces();
	}
}
