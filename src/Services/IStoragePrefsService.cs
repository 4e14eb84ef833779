/*
 * Declares per-good storage preferences: tracking on and off, limits that can be enabled, set and
 * read, change Subjects, and a grid display toggle.
 */
using Rendania.Model;
using UniRx;

namespace Rendania.Services {
	public interface IStoragePrefsService : IGameService {
		/// <summary>
		/// Both Subjects carry a string, and holders can push values as well as subscribe.
		/// </summary>
		Subject<string> OnTrackingChanged { get; }
		Subject<string> OnLimitChanged { get; }
		bool IsTracked( string goodName );
		bool IsTracked( Good         good );
		void Track( Good             good );
		void Untrack( Good           good );
		bool IsLimitActive( string goodName );
		void EnableLimit( string goodName );
		void DisableLimit( string goodName );
		int GetLimit( string goodName );
		int GetActiveLimit( string goodName );
		void SetLimit( string goodName, int amount );
		bool IsUsingGrid();
		void SetUsingGrid( bool isGrid );
	}
}
