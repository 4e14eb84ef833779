// Stand-in for the engine (UnityEngine): ScriptableObject (data assets; Awake and OnEnable run when one is created
// or loaded) and TextAsset (a file's text).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = Create(type);
            Wake(so);
            return so;
        }

        internal static ScriptableObject Create(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
        internal static void Wake(ScriptableObject so)
        {
            Lifecycle.Call(so, "Awake");
            Lifecycle.Call(so, "OnEnable");
        }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset(string text) { m_Text = text ?? ""; }
        public string text => m_Text;
        public override string ToString() => m_Text;
    }
}
