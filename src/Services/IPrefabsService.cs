/*
 * Declares creating an instance of a MonoBehaviour type, optionally under a parent.
 */
using Rendania.Buildings.UI;
using UnityEngine;

namespace Rendania.Services {
	public interface IPrefabsService : IService {
		T GetInstance<T>(Transform parent = null) where T : MonoBehaviour;
	}
}
