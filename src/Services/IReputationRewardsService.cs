/*
 * Declares reputation reward picks: listing and validating current options, picking one for a
 * building, paid rerolls, pick charges and requesting the pick popup.
 */
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.State;
using System.Collections.Generic;
using UniRx;

namespace Rendania.Services {
	public interface IReputationRewardsService : IGameService {
		Subject<Unit>       PickPopupRequested { get; }
		/// <summary>
		/// A ReactiveProperty, so subscribers see changes to Value and any holder can set it.
		/// </summary>
		ReactiveProperty<int> RewardsToCollect   { get; }
		void RewardPicked( BuildingModel building );
		bool HasRewardFor( int index );
		List<ReputationReward> GetCurrentPicks();
		void ValidateCurrentOptions();
		bool CanAffordReroll();
		void Reroll();
		Good GetRerollPrice();
		void GrantWildPick();
		void RemovePickCharge();
		void RequestPopup();
		string DebugRolls( int games );
		bool IsAnyOrderReward( BuildingModel model );
		bool CanPickOption( int          index );
	}
}
