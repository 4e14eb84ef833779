/*
 * Declares profile management: creating, renaming, clearing, removing and switching profiles,
 * their folder paths and display names, and ironman unlocks and results. Clearing, removing and
 * changing return UniTasks to await, while creating, renaming and saving are synchronous.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;


namespace Rendania.Services {
	public interface IProfilesService : IService {
		/// <summary>
		/// A Subject carrying the whole profile list, so holders can subscribe and also push lists
		/// with OnNext.
		/// </summary>
		Subject<List<ProfileData>> OnProfilesChanged { get; }
		ProfileData                Current           { get; }
		List<ProfileData>          Manifest          { get; }

		void CreateNewProfile( string name, bool isIronman );
		void RenameProfile( ProfileData profile, string newName );
		UniTask ClearProfile( ProfileData profile );
		UniTask RemoveProfile( ProfileData profile );
		UniTask ChangeProfile( ProfileData profil );
		void SaveProfiles();
		string GetFolderPath();
		string GetFolderPath( ProfileData profil );
		string GetDefaultFolderPath();
		string GetProfileDisplayName();
		string GetProfileDisplayName( ProfileData profile );
		string GetPersistentDataPath();
		bool IsDefault( ProfileData profile );

		bool CanResetIronmanSeed( ProfileData profile );

		bool IsIronmanUnlocked();
		void UnlockIronman();
		bool EverWonIronman();
		void SetIronmanResult( bool hasWon );
		int GetIronmanValidLosses( ProfileData profileData );
		bool IsIronmanEnabled();
	}
}
