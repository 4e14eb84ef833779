// Stand-in for the engine's Addressables (UnityEngine.AddressableAssets): a reference to an asset by its key, which here
// is the asset's path under src/Resources/; it loads through the engine stand-in's Resources, as Resources.LoadAsync does.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;
using Operation = UnityEngine.ResourceManagement.AsyncOperations.LoadOperation;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID = "";

        Operation loading;

        public virtual bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_AssetGUID);

        /// <summary>One load at a time: a second one before ReleaseAsset fails.</summary>
        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            if (loading != null)
            {
                var failed = new Operation();
                failed.Complete(null, new InvalidOperationException($"Asset reference '{m_AssetGUID}' is already loaded; release it first."));
                return new AsyncOperationHandle<TObject>(failed);
            }
            loading = Load(typeof(TObject), asset => asset);
            return new AsyncOperationHandle<TObject>(loading);
        }

        /// <summary>Loads the prefab and completes with a new copy of it.</summary>
        public virtual AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false)
            => new AsyncOperationHandle<GameObject>(Load(typeof(GameObject), prefab => Object.Instantiate(prefab, parent, instantiateInWorldSpace)));

        public virtual void ReleaseAsset()
        {
            loading = null;
        }

        Operation Load(Type type, Func<Object, Object> onLoaded)
        {
            var operation = new Operation();
            var request = Resources.LoadAsync(m_AssetGUID, type);
            request.completed += _ =>
            {
                Object result = null;
                Exception error = null;
                try
                {
                    if (request.asset == null)
                        throw new InvalidOperationException($"No {type.Name} asset at '{m_AssetGUID}'.");
                    result = onLoaded(request.asset);
                }
                catch (Exception e)
                {
                    error = e;
                }
                operation.Complete(result, error);
            };
            return operation;
        }
    }
}
