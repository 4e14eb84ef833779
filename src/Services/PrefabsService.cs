/*
 * Loads a prefab from Resources at the path PrefabAttribute gives for the component type. It then
 * instantiates a copy under the given parent, or at the scene root when parent is null. The
 * not-found assertion runs only when DebugModes.Assertions is on.
 */
using System;
using Rendania.View;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services {

    public class PrefabsService : Service, IPrefabsService {

        public T GetInstance<T>(Transform parent = null) where T : MonoBehaviour {
            var prefab = Resources.Load<T>(PrefabAttribute.PrefabPath<T>());
            if (DebugModes.Assertions) {
                Assert.IsNotNull(prefab, $"Can't find prefab for {typeof(T).Name} in {PrefabAttribute.PrefabPath<T>()}");
            }
            return UnityEngine.Object.Instantiate(prefab, parent);
        }

    }

}
