// Stand-in for Odin Inspector and Serializer (Sirenix.*): the inspector attributes, which only shape the editor's
// inspector and do nothing at run time, and the serialized asset base with its [OdinSerialize] marker. A field marked
// [OdinSerialize] is serialized even where the engine's own rules skip it (a [NonSerialized] or polymorphic field).
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HorizontalGroupAttribute : Attribute
    {
        public string GroupId;

        public HorizontalGroupAttribute(string group)
        {
            GroupId = group;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class GUIColorAttribute : Attribute
    {
        public Color Color;

        public GUIColorAttribute(float r, float g, float b, float a = 1f)
        {
            Color = new Color(r, g, b, a);
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class HideLabelAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InlineButtonAttribute : Attribute
    {
        public string Action;
        public string Label;

        public InlineButtonAttribute(string action, string label = null)
        {
            Action = action;
            Label = label;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ShowInInspectorAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public class DelayedPropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public class PropertyOrderAttribute : Attribute
    {
        public float Order;

        public PropertyOrderAttribute(float order)
        {
            Order = order;
        }
    }

    /// <summary>A ScriptableObject whose [OdinSerialize] fields are saved and loaded with the rest.</summary>
    public abstract class SerializedScriptableObject : ScriptableObject
    {
    }
}

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class OdinSerializeAttribute : Attribute
    {
    }
}
