// Stand-in for the engine (UnityEngine): the engine's serialization rules (which fields are kept: public or
// [SerializeField], not static, const, readonly or [NonSerialized], of a type the engine serializes, and what Odin keeps
// in its assets), used by Instantiate to copy objects and by Resources to read assets from JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        static readonly Dictionary<(Type, bool), FieldInfo[]> s_Fields = new Dictionary<(Type, bool), FieldInfo[]>();

        // the engine's rule; with odin, also what an Odin-serialized asset keeps: [OdinSerialize] fields and public
        // fields of any type
        internal static FieldInfo[] Of(Type type, bool odin = false)
        {
            if (s_Fields.TryGetValue((type, odin), out var f)) return f;
            var list = new List<FieldInfo>();
            var stack = new Stack<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) stack.Push(t);
            foreach (var t in stack)
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (fi.IsInitOnly || fi.IsLiteral || typeof(Delegate).IsAssignableFrom(fi.FieldType) || fi.FieldType.IsPointer) continue;
                    bool marked = fi.IsPublic || fi.IsDefined(typeof(SerializeField), true);
                    bool unity = marked && !fi.IsNotSerialized && IsSerializable(fi.FieldType);
                    bool odinField = odin && (fi.GetCustomAttributes(true).Any(a => a.GetType().Name == "OdinSerializeAttribute")
                                              || (marked && !fi.IsNotSerialized));
                    if (unity || odinField) list.Add(fi);
                }
            return s_Fields[(type, odin)] = list.ToArray();
        }

        static bool IsOdin(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.Name == "SerializedScriptableObject" || t.Name == "SerializedMonoBehaviour") return true;
            return false;
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays of arrays and lists of lists count as serializable here whenever their
            // innermost element type does, so such fields are copied and read from JSON; the
            // engine itself does not serialize nested containers.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsGenericTypeDefinition || t.IsAbstract || t.IsInterface || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine") && t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---- copying (Instantiate) ----
        internal static void Copy(object from, object to, Func<Object, Object> remap)
        {
            foreach (var f in Of(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, remap, 0));
            FillEmpty(to, 0);
        }

        // what the engine's deserialization leaves in a serialized field that holds nothing: "" for a string, an empty
        // array or list, a new instance of a serializable class; only references to engine objects stay null
        internal static void FillEmpty(object target, int depth)
        {
            foreach (var f in Of(target.GetType()))
                if (!f.FieldType.IsValueType && f.GetValue(target) == null && Empty(f.FieldType, depth) is object v) f.SetValue(target, v);
        }

        static object Empty(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (typeof(Object).IsAssignableFrom(t) || depth >= 7) return null;
            var o = NewInstance(t);
            FillEmpty(o, depth + 1);
            return o;
        }

        static object CopyValue(object value, Type declared, Func<Object, Object> remap, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return remap(o);
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (depth > 10) return null;
            if (value is Array a)
            {
                var et = t.GetElementType();
                var r = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), et, remap, depth + 1), i);
                return r;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var r = (IList)Activator.CreateInstance(t);
                foreach (var item in list) r.Add(CopyValue(item, et, remap, depth + 1));
                return r;
            }
            var copy = NewInstance(t);
            foreach (var f in Of(t)) f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, remap, depth + 1));
            return copy;
        }

        // ---- reading JSON (Resources) ----
        internal static void Read(object target, JObject json, Func<string, Type, Object> resolve) => Read(target, json, resolve, false);

        static void Read(object target, JObject json, Func<string, Type, Object> resolve, bool odin)
        {
            var type = target.GetType();
            odin |= IsOdin(type);
            var fields = Of(type, odin);
            foreach (var f in fields)
            {
                var token = json[f.Name] ?? FormerNames(f).Select(n => json[n]).FirstOrDefault(t => t != null);
                if (token != null) f.SetValue(target, ReadValue(token, f.FieldType, resolve, 0, odin));
            }
            FillEmpty(target, 0);
            // the engine types keep their state behind properties here: set those by name
            if (type.Assembly != typeof(Object).Assembly) return;
            foreach (var p in json.Properties())
            {
                if (p.Name == "type" || p.Name == "$type" || fields.Any(f => f.Name == p.Name)) continue;
                var prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                if (prop != null && prop.CanWrite && prop.GetIndexParameters().Length == 0)
                    prop.SetValue(target, ReadValue(p.Value, prop.PropertyType, resolve, 0, odin));
            }
        }

        static IEnumerable<string> FormerNames(FieldInfo f)
            => f.GetCustomAttributes<Serialization.FormerlySerializedAsAttribute>().Select(a => a.oldName);

        // a value of the declared type; an object may name its own type with "$type" (a subclass, as Odin keeps it)
        static object ReadValue(JToken token, Type type, Func<string, Type, Object> resolve, int depth, bool odin)
        {
            if (token == null || token.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) return token.Type == JTokenType.String ? resolve((string)token, type) : null;
            if (type.IsArray && token is JArray ja)
            {
                var et = type.GetElementType();
                var r = Array.CreateInstance(et, ja.Count);
                for (int i = 0; i < ja.Count; i++) r.SetValue(ReadValue(ja[i], et, resolve, depth + 1, odin), i);
                return r;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && token is JArray jl)
            {
                var et = type.GetGenericArguments()[0];
                var r = (IList)Activator.CreateInstance(type);
                foreach (var item in jl) r.Add(ReadValue(item, et, resolve, depth + 1, odin));
                return r;
            }
            if (token is JObject jo && depth < 10 && !IsPlainStruct(type))
            {
                var concrete = jo["$type"] != null ? Resources.FindType((string)jo["$type"]) : type;
                if (concrete != null && type.IsAssignableFrom(concrete) && !concrete.IsAbstract)
                {
                    var dict = concrete.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
                    if (dict != null && odin)
                    {
                        var d = (IDictionary)NewInstance(concrete);
                        Type kt = dict.GetGenericArguments()[0], vt = dict.GetGenericArguments()[1];
                        foreach (var p in jo.Properties())
                            if (p.Name != "$type") d[ReadValue(new JValue(p.Name), kt, resolve, depth + 1, odin)] = ReadValue(p.Value, vt, resolve, depth + 1, odin);
                        return d;
                    }
                    if (!concrete.IsPrimitive && (odin || IsSerializable(concrete)))
                    {
                        var obj = NewInstance(concrete);
                        Read(obj, jo, resolve, odin);
                        return obj;
                    }
                }
            }
            return token.ToObject(type);
        }

        // engine value types (vectors, colors, rects) read straight from their public fields or properties
        static bool IsPlainStruct(Type t) => t.IsValueType && t.Assembly == typeof(Object).Assembly;
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            switch (original)
            {
                case GameObject go:
                    return CloneTree(go, parent, worldPositionStays, position, rotation);
                case Component c:
                    CloneTree(c.gameObject, parent, worldPositionStays, position, rotation, out var map);
                    return map[c];
                default:
                    return CloneAsset(original);
            }
        }

        static GameObject CloneTree(GameObject go, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
            => CloneTree(go, parent, worldPositionStays, position, rotation, out _);

        static GameObject CloneTree(GameObject go, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation,
            out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var created = new List<GameObject>();
            var root = Mirror(go, map, created);
            var m = map;
            foreach (var src in map.Keys.OfType<Component>().ToArray())
                if (!(src is Transform)) SerializedFields.Copy(src, map[src], o => o != null && m.TryGetValue(o, out var r) ? r : o);
            root.name = go.name + "(Clone)";

            var tr = root.m_Transform;
            // the copy starts where the original is in the world, or at the original's local place under parent
            if (parent == null || worldPositionStays)
            {
                tr.localPosition = go.m_Transform.position;
                tr.localRotation = go.m_Transform.rotation;
            }
            if (parent != null) tr.SetParent(parent, worldPositionStays);
            if (position != null) tr.position = position.Value;
            if (rotation != null) tr.rotation = rotation.Value;

            foreach (var g in created) g.m_Building = false;
            Lifecycle.Activate(root);
            return root;
        }

        // the same objects and components, without their life cycle yet
        static GameObject Mirror(GameObject src, Dictionary<Object, Object> map, List<GameObject> created)
        {
            bool asset = Lifecycle.BuildingAsset;
            Lifecycle.BuildingAsset = false;
            var isRect = src.m_Transform is RectTransform;
            var go = new GameObject(src.name, isRect ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { m_Building = true };
            Lifecycle.BuildingAsset = asset;
            created.Add(go);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            go.m_Transform.CopyLocal(src.m_Transform);
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                if (c is Collider col) ((Collider)copy).enabled = col.enabled;
                if (c is Renderer ren) ((Renderer)copy).enabled = ren.enabled;
                map[c] = copy;
            }
            foreach (var child in src.m_Transform.m_Children)
            {
                var cc = Mirror(child.gameObject, map, created);
                cc.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        static Object CloneAsset(Object original)
        {
            Object copy;
            switch (original)
            {
                case ScriptableObject so:
                    var s = ScriptableObject.Create(so.GetType());
                    SerializedFields.Copy(so, s, o => o);
                    ScriptableObject.Wake(s);
                    copy = s;
                    break;
                case Material mat:
                    copy = new Material(mat);
                    break;
                default:
                    copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                    break;
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
