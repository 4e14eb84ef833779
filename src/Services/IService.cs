/*
 * Declares the common service lifecycle: loading flags, an async Load, loading callbacks and
 * OnDestroy.
 */
using System;
using Cysharp.Threading.Tasks;


namespace Rendania.Services {
	public interface IService {
		bool Loaded { get; }
		bool LoadingStarted { get; }
		UniTask Load();
		void AddLoadingCallback( Action    action );
		void RemoveLoadingCallback( Action action );
		void OnDestroy();
	}
}
