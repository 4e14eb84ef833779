/*
 * Declares pooling by prefab for GameObjects and Components; Return needs the prefab as well as
 * the instance, so callers must keep the prefab.
 */
using UnityEngine;


namespace Rendania.Services {
	public interface IPoolService : IGameService {
		GameObject Get(GameObject prefab, Transform parent = null, bool enable = true);
		void Return(GameObject prefab, GameObject instance);
		T Get<T>(T prefab, Transform parent = null, bool enable = true) where T : Component;
		void Return<T>(T prefab, Component instance) where T : Component;
	}
}
