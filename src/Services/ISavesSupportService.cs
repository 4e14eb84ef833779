/*
 * Declares save support state as reactive properties: completion sources for meta, capital, world
 * and game resolution, and an upgrade decision.
 */
using Cysharp.Threading.Tasks;
using UniRx;

namespace Rendania.Services {
	public interface ISavesSupportService : IMetaService {
		ReactiveProperty<UniTaskCompletionSource> MetaResolveTask { get; }
		ReactiveProperty<UniTaskCompletionSource> CapitalResolveTask { get; }
		ReactiveProperty<UniTaskCompletionSource> WorldResolveTask { get; }
		ReactiveProperty<UniTaskCompletionSource> GameResolveTask { get; }
		ReactiveProperty<SaveUpgradeDecision> SaveUpgradeDecisionTask { get; }
	}
}
