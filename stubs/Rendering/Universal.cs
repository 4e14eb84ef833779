// Stand-in for the engine's universal render pipeline (UnityEngine.Rendering.Universal): the pipeline asset's shadow
// distance, the per-camera settings component and the motion blur effect. Nothing is drawn.
using UnityEngine;

namespace UnityEngine.Rendering.Universal
{
    public enum AntialiasingMode
    {
        None,
        FastApproximateAntialiasing,
        SubpixelMorphologicalAntiAliasing
    }

    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        public float shadowDistance { get; set; }
    }

    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public bool renderPostProcessing;
        public AntialiasingMode antialiasing;
    }

    public static class CameraExtensions
    {
        /// <summary>The camera's pipeline settings, added to its object on first use.</summary>
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            var data = camera.GetComponent<UniversalAdditionalCameraData>();
            return data != null ? data : camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
        }
    }

    public sealed class MotionBlur : VolumeComponent
    {
    }
}
