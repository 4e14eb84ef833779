// Stand-in for the engine's rendering settings (UnityEngine.Rendering): the active render pipeline asset, post-process
// volumes with their profiles, and the enums and sorting holder that renderers and meshes take. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }

    public enum IndexFormat
    {
        UInt16,
        UInt32
    }

    public abstract class RenderPipelineAsset : ScriptableObject
    {
    }

    /// <summary>
    /// The project's graphics settings. This project renders with the universal pipeline, so that is the default asset.
    /// </summary>
    public static class GraphicsSettings
    {
        static RenderPipelineAsset defaultPipeline;

        public static RenderPipelineAsset defaultRenderPipeline
        {
            get => defaultPipeline ??= ScriptableObject.CreateInstance<Universal.UniversalRenderPipelineAsset>();
            set => defaultPipeline = value;
        }

        public static RenderPipelineAsset currentRenderPipeline => defaultRenderPipeline;
    }

    /// <summary>One post-process effect of a volume profile; an inactive one is not applied.</summary>
    public abstract class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (var c in components)
                if (c is T found)
                {
                    component = found;
                    return true;
                }
            component = null;
            return false;
        }
    }

    public class Volume : MonoBehaviour
    {
        public VolumeProfile sharedProfile;

        public VolumeProfile profile
        {
            get => sharedProfile;
            set => sharedProfile = value;
        }
    }

    /// <summary>Draws its renderers together at one sorting order.</summary>
    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}
