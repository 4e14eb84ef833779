/*
 * Declares async typed loading from a path with a display name, and a reactive corruption task.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model.SaveSupport;
using UniRx;


namespace Rendania.Services {
	public interface ISavesIOService : IService {
		ReactiveProperty<SaveCorruptionTask> CorruptionTask { get; }

		UniTask<T> Get<T>( string path, string fileDisplayName );
	}
}
