// Stand-in for TextMesh Pro (TMPro): TMP_Text, TextMeshProUGUI and TextMeshPro keep their text,
// colour, size and layout settings. No glyphs are drawn: the "mesh update" (each LateUpdate, or
// ForceMeshUpdate) parses the rich text into its characters and links, and sizes the text from a
// fixed advance per character (half the font size) and a line height of 1.2 font sizes.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.TextCore
{
    /// <summary>The OpenType layout features a text may turn on.</summary>
    public enum OTL_FeatureTag { mkmk = 1835756403 }
}

namespace TMPro
{
    public enum HorizontalAlignmentOptions { Left = 0x1, Center = 0x2, Right = 0x4, Justified = 0x8 }
    public enum TextWrappingModes { NoWrap = 0, Normal = 1 }

    public struct TMP_LinkInfo
    {
        internal string id;

        public string GetLinkID() => id ?? string.Empty;
    }

    /// <summary>What the last mesh update found in the text.</summary>
    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex s_Tag = new Regex(@"<(/?)([a-zA-Z\-]+)(?:=(""[^""]*""|[^>]*))?[^>]*>");

        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;
        private TMP_TextInfo m_TextInfo;

        public virtual string text
        {
            get => m_text;
            set
            {
                value = value ?? string.Empty;
                if (m_text == value) return;
                m_text = value;
                havePropertiesChanged = true;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        /// <summary>True from a change until the next mesh update.</summary>
        public bool havePropertiesChanged { get; set; } = true;

        public float fontSize { get => m_fontSize; set { m_fontSize = value; havePropertiesChanged = true; } }
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public bool enableAutoSizing { get; set; }
        public HorizontalAlignmentOptions horizontalAlignment { get; set; } = HorizontalAlignmentOptions.Left;
        public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;
        public int maxVisibleCharacters { get; set; } = 99999;
        public List<UnityEngine.TextCore.OTL_FeatureTag> fontFeatures { get; set; } = new List<UnityEngine.TextCore.OTL_FeatureTag>();

        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_TextInfo == null) ForceMeshUpdate();
                return m_TextInfo;
            }
        }

        public float preferredWidth => GetPreferredValues().x;
        public float preferredHeight => GetPreferredValues().y;

        /// <summary>The box the text takes in its rect, centred on the rect.</summary>
        public Bounds textBounds
        {
            get
            {
                var rect = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);
                var size = Layout(m_text, rect.width > 0 ? rect.width : float.PositiveInfinity);
                return new Bounds(new Vector3(rect.center.x, rect.center.y), new Vector3(size.x, size.y));
            }
        }

        public void SetText(string sourceText) => text = sourceText;

        /// <summary>Parses the text into characters and links, as the glyph layout would.</summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            var links = new List<TMP_LinkInfo>();
            m_TextInfo = new TMP_TextInfo { characterCount = Strip(m_text, links).Length, linkInfo = links.ToArray() };
            havePropertiesChanged = false;
        }

        /// <summary>The canvas rebuild that happens before a frame is drawn.</summary>
        private void LateUpdate()
        {
            if (havePropertiesChanged) ForceMeshUpdate();
        }

        public Vector2 GetPreferredValues() => Layout(m_text, float.PositiveInfinity);

        /// <summary>Width and height of the text, wrapped at maxWidth when wrapping is on.</summary>
        private Vector2 Layout(string source, float maxWidth)
        {
            string plain = Strip(source ?? string.Empty, null);
            if (plain.Length == 0) return Vector2.zero;
            float advance = m_fontSize * 0.5f;
            float widest = 0f;
            int lines = 0;
            foreach (string line in plain.Split('\n'))
            {
                float width = line.Length * advance;
                int count = 1;
                if (textWrappingMode == TextWrappingModes.Normal && maxWidth > 0 && width > maxWidth)
                {
                    count = Mathf.CeilToInt(width / maxWidth);
                    width = maxWidth;
                }
                widest = Mathf.Max(widest, width);
                lines += count;
            }
            return new Vector2(widest, lines * m_fontSize * 1.2f);
        }

        /// <summary>The text without its rich-text tags (a sprite counts as one character); records the link ids.</summary>
        private static string Strip(string source, List<TMP_LinkInfo> links)
        {
            var sb = new StringBuilder();
            int last = 0;
            foreach (Match m in s_Tag.Matches(source))
            {
                sb.Append(source, last, m.Index - last);
                last = m.Index + m.Length;
                string name = m.Groups[2].Value.ToLowerInvariant();
                if (name == "sprite") sb.Append('\u25A1');
                if (name == "link" && m.Groups[1].Value.Length == 0)
                    links?.Add(new TMP_LinkInfo { id = m.Groups[3].Value.Trim('"') });
            }
            sb.Append(source, last, source.Length - last);
            return sb.ToString();
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public static class TMP_TextUtilities
    {
        /// <summary>
        /// The index of the link under a screen position. No glyphs are placed on screen here, so
        /// no link is ever under the pointer: always -1.
        /// </summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) => -1;
    }
}
