// Stand-in for the engine's UI graphics (UnityEngine.UI): Graphic, MaskableGraphic, Image, RawImage,
// the legacy Text, VertexHelper, and the UI vertex and canvas renderer (UnityEngine). Nothing is
// drawn: they keep their colour, sprite, fill and mesh, and raise their dirty callbacks.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector4 uv0;

        public static UIVertex simpleVert = new UIVertex { color = new Color32(255, 255, 255, 255) };
    }

    /// <summary>What a UI element is drawn through; nothing is rendered.</summary>
    public class CanvasRenderer : Component { }
}

namespace UnityEngine.UI
{
    /// <summary>Builds a UI mesh: a list of vertices and the triangles between them.</summary>
    public class VertexHelper
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public void Clear()
        {
            m_Vertices.Clear();
            m_Indices.Clear();
        }

        public void AddVert(UIVertex v) => m_Vertices.Add(v);

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0)
        {
            var v = UIVertex.simpleVert;
            v.position = position;
            v.color = color;
            v.uv0 = uv0;
            m_Vertices.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }
    }

    /// <summary>Base of every UI element that has a colour and a mesh.</summary>
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        private UnityAction m_OnDirtyLayout;
        private UnityAction m_OnDirtyMaterial;
        private UnityAction m_OnDirtyVertices;
        private readonly VertexHelper m_Mesh = new VertexHelper();

        // the enabled graphics, which the graphic raycasters look through
        internal static readonly List<Graphic> s_Enabled = new List<Graphic>();

        public virtual Color color
        {
            get => m_Color;
            set
            {
                if (m_Color.Equals(value)) return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        public virtual Material material
        {
            get => m_Material;
            set
            {
                if (m_Material == value) return;
                m_Material = value;
                SetMaterialDirty();
            }
        }

        public RectTransform rectTransform => transform as RectTransform;

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Enabled.Add(this);
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            s_Enabled.Remove(this);
            base.OnDisable();
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty() => m_OnDirtyLayout?.Invoke();

        /// <summary>Rebuilds the mesh at once (there is no canvas update loop) and tells the listeners.</summary>
        public virtual void SetVerticesDirty()
        {
            if (IsActive() && rectTransform != null)
                OnPopulateMesh(m_Mesh);
            m_OnDirtyVertices?.Invoke();
        }

        public virtual void SetMaterialDirty() => m_OnDirtyMaterial?.Invoke();

        public void RegisterDirtyLayoutCallback(UnityAction action) => m_OnDirtyLayout += action;
        public void UnregisterDirtyLayoutCallback(UnityAction action) => m_OnDirtyLayout -= action;
        public void RegisterDirtyMaterialCallback(UnityAction action) => m_OnDirtyMaterial += action;
        public void UnregisterDirtyMaterialCallback(UnityAction action) => m_OnDirtyMaterial -= action;
        public void RegisterDirtyVerticesCallback(UnityAction action) => m_OnDirtyVertices += action;
        public void UnregisterDirtyVerticesCallback(UnityAction action) => m_OnDirtyVertices -= action;

        /// <summary>Fills the mesh with a quad over the rect, in the graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = rectTransform.rect;
            float x0 = r.x, y0 = r.y, x1 = r.x + r.width, y1 = r.y + r.height;
            Color32 c = color;
            vh.AddVert(new Vector3(x0, y0), c, Vector4.zero);
            vh.AddVert(new Vector3(x0, y1), c, new Vector4(0, 1));
            vh.AddVert(new Vector3(x1, y1), c, new Vector4(1, 1));
            vh.AddVert(new Vector3(x1, y0), c, new Vector4(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        /// <summary>Nothing is drawn, so there is no clip rect or stencil to work out again.</summary>
        public virtual void RecalculateClipping() { }
        public virtual void RecalculateMasking() { }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                if (m_Sprite == value) return;
                m_Sprite = value;
                SetAllDirty();
            }
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set
            {
                var v = Mathf.Clamp01(value);
                if (v == m_FillAmount) return;
                m_FillAmount = v;
                SetVerticesDirty();
            }
        }
    }

    public class RawImage : MaskableGraphic { }

    /// <summary>The legacy UI text: keeps its string.</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text
        {
            get => m_Text;
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }
    }
}
