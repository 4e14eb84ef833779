// Stand-in for the engine (UnityEngine.SceneManagement): scenes are described by host/ as callbacks that create
// their objects (RegisterScene). Loading one destroys what is not kept across loads, then runs its callback.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<int, (string name, Action build)> s_Scenes = new Dictionary<int, (string, Action)>();

        /// <summary>host/ describes the scene of a build index by a callback that creates its objects.</summary>
        public static void RegisterScene(int buildIndex, string name, Action build) => s_Scenes[buildIndex] = (name, build);

        /// <summary>True while a scene load has not completed, for host/ to wait on.</summary>
        public static bool IsLoading => s_Pending > 0;
        static int s_Pending;

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            if (!s_Scenes.TryGetValue(sceneBuildIndex, out var scene))
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it has not been registered.");
                return null;
            }
            var op = new AsyncOperation { progress = 0.9f };
            s_Pending++;
            op.Schedule(() =>
            {
                s_Pending--;
                foreach (var root in Lifecycle.Roots())
                    if (!root.m_DontDestroyOnLoad) Lifecycle.DestroyNow(root);
                scene.build?.Invoke();
                return true;
            });
            return op;
        }
    }
}
