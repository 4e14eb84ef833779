// Stand-in for the engine (UnityEngine): renderers, cameras and lights as plain holders of what the code sets.
// Nothing is drawn. A camera's projections (ScreenPointToRay, WorldToScreenPoint, ScreenToWorldPoint) are computed
// from its transform, field of view or orthographic size and the screen size.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Material;
        bool m_OwnMaterial;
        readonly Dictionary<string, object> m_Block = new Dictionary<string, object>();

        public bool enabled { get; set; } = true;
        // in front of the main camera and inside its screen
        public bool isVisible
        {
            // Tests only the transform's position against the main camera's screen, while Unity
            // counts a renderer visible when any camera, shadow casting included, would draw its
            // bounds.
            get
            {
                var cam = Camera.main;
                if (!enabled || forceRenderingOff || !gameObject.activeInHierarchy || cam == null) return false;
                var p = cam.WorldToScreenPoint(transform.position);
                return p.z > 0 && p.x >= 0 && p.y >= 0 && p.x <= Screen.width && p.y <= Screen.height;
            }
        }
        public bool forceRenderingOff { get; set; }
        public Material sharedMaterial
        {
            get => m_Material;
            set { m_Material = value; m_OwnMaterial = false; }
        }
        // the first read makes the renderer's own copy, as the engine does
        public Material material
        {
            get
            {
                if (m_Material != null && !m_OwnMaterial) { m_Material = new Material(m_Material); m_OwnMaterial = true; }
                return m_Material;
            }
            set => sharedMaterial = value;
        }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public LightProbeUsage lightProbeUsage { get; set; }
        public ReflectionProbeUsage reflectionProbeUsage { get; set; }
        public bool allowOcclusionWhenDynamic { get; set; } = true;
        public void SetPropertyBlock(MaterialPropertyBlock properties) => properties?.CopyTo(m_Block);
        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties?.CopyFrom(m_Block);
    }

    public class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        public void SetColor(string name, Color value) => m_Values[name] = value;
        internal void CopyTo(Dictionary<string, object> d) { d.Clear(); foreach (var kv in m_Values) d[kv.Key] = kv.Value; }
        internal void CopyFrom(Dictionary<string, object> d) { m_Values.Clear(); foreach (var kv in d) m_Values[kv.Key] = kv.Value; }
    }

    public class MeshRenderer : Renderer { }

    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public SkinQuality quality { get; set; }
        readonly Dictionary<int, float> m_Weights = new Dictionary<int, float>();
        public void SetBlendShapeWeight(int index, float value) => m_Weights[index] = value;
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        /// <summary>
        /// Returns the filter's own mesh, or a new empty one if there is none, while Unity's getter
        /// hands back a copy of the shared mesh on first access.
        /// </summary>
        public Mesh mesh { get => m_Mesh ??= new Mesh(); set => m_Mesh = value; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position)
        {
            // Grows the array to fit any index, while Unity logs an error for an index at or
            // beyond positionCount.
            if (index >= m_Positions.Length) Array.Resize(ref m_Positions, index + 1);
            m_Positions[index] = position;
        }
    }

    public sealed class Terrain : Behaviour { }

    public class Camera : Behaviour
    {
        static readonly List<Camera> s_Cameras = new List<Camera>();

        public Camera() { s_Cameras.Add(this); }

        /// <summary>
        /// Falls back to any active and enabled camera when none is tagged MainCamera, while Unity
        /// returns null in that case.
        /// </summary>
        public static Camera main
        {
            get
            {
                s_Cameras.RemoveAll(c => c.m_Destroyed);
                return s_Cameras.Find(c => c.isActiveAndEnabled && c.gameObject.tag == "MainCamera")
                       ?? s_Cameras.Find(c => c.isActiveAndEnabled);
            }
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }

        int PixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        int PixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        float Aspect => PixelHeight == 0 ? 1f : (float)PixelWidth / PixelHeight;

        /// <summary>
        /// Does nothing here, while Unity renders the camera's view into its target.
        /// </summary>
        public void Render() { }

        // view space: camera at the origin looking down +z
        Vector3 ToView(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        float HalfHeightAt(float z) => orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = ToView(position);
            float hh = HalfHeightAt(v.z), hw = hh * Aspect;
            if (hh == 0) return new Vector3(PixelWidth * 0.5f, PixelHeight * 0.5f, v.z);
            return new Vector3((v.x / hw + 1f) * 0.5f * PixelWidth, (v.y / hh + 1f) * 0.5f * PixelHeight, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float hh = HalfHeightAt(position.z), hw = hh * Aspect;
            var view = new Vector3((position.x / PixelWidth * 2f - 1f) * hw, (position.y / PixelHeight * 2f - 1f) * hh, position.z);
            return transform.position + transform.rotation * view;
        }
        public Ray ScreenPointToRay(Vector3 pos)
        {
            if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane)), transform.forward);
            var far = ScreenToWorldPoint(new Vector3(pos.x, pos.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }
    }

    public enum LightShadows { None, Hard, Soft }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
    }

    [Serializable]
    public struct LayerMask
    {
        // the engine's built-in layers; a project's own layer names take the free slots from 8 on, as they are first named
        static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        /// <summary>
        /// Unlike Unity, which returns -1 for a name no layer has, any new name becomes a layer
        /// here while slots remain; -1 comes only for an empty name or once all 32 are taken.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            var i = s_Names.IndexOf(layerName);
            if (i >= 0) return i;
            if (s_Names.Count >= 32) return -1;
            s_Names.Add(layerName);
            return s_Names.Count - 1;
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                var l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum LightProbeUsage { Off, BlendProbes, UseProxyVolume = 2, CustomProvided = 4 }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }

    // GPU read-backs never happen here: a request is done at once, with an error
    public struct AsyncGPUReadbackRequest
    {
        public bool done => true;
        public bool hasError => true;
        public void Update() { }
    }
}
