// Stand-in for the engine (UnityEngine): Resources reads assets from files under Resources.Root (src/Resources/,
// copied to the output), as LAYOUT.md describes:
// - a ScriptableObject is <path>.json, a JSON object of its serialized fields ("$type" may name a subclass);
//   a field that points at another asset holds that asset's path (a string, or a list of them); an asset kept by
//   Odin (SerializedScriptableObject) also holds its [OdinSerialize] and public fields of any type: an object value
//   may name its class with "$type", a dictionary is a JSON object; a field with no value is left as the engine
//   leaves it ("" , an empty array or list, a new object; a reference to an asset stays null);
// - a TextAsset is the file's text (<path>.json, <path>.txt or <path>.bytes);
// - a GameObject (prefab) is <path>.json: {"name", "active", "layer", "tag", "components": [{"type", "fields"}],
//   "children": [...]}; inside a prefab, "#a/b" points at the object a/b under the prefab's root ("#" at the root);
// - art (Sprite, Texture, AudioClip, Material, Mesh, ...) that has no file is a blank placeholder.
// A loaded prefab never comes alive: Instantiate copies it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        /// <summary>The folder that holds the assets; by default Resources/ beside the program.</summary>
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/').TrimStart('/');
            var key = Category(systemTypeInstance) + ":" + path;
            if (s_Cache.TryGetValue(key, out var cached) && Object.IsAlive(cached)) return Pick(cached, systemTypeInstance);
            var asset = Read(path, systemTypeInstance);
            if (asset != null) s_Cache[key] = s_Cache[Category(asset.GetType()) + ":" + path] = asset;
            return Pick(asset, systemTypeInstance);
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest();
            request.Schedule(() =>
            {
                request.m_Asset = Load(path, type);
                return true;
            });
            return request;
        }

        // ---- reading ----
        // one asset per path and kind: a prefab, a text, a data asset (ScriptableObject), or art of one type
        static string Category(Type t)
            => typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject) ? "prefab"
               : t == typeof(TextAsset) ? "text"
               : t == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(t) ? "asset" : t.FullName;

        static Object Pick(Object asset, Type type)
        {
            if (asset == null) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface)) return go.GetComponent(type);
            return null;
        }

        static string FindFile(string path)
        {
            foreach (var ext in new[] { ".json", ".txt", ".bytes", ".csv", ".xml", "" })
            {
                var f = Path.Combine(Root, path + ext);
                if (File.Exists(f)) return f;
            }
            return null;
        }

        static Object Read(string path, Type type)
        {
            var file = FindFile(path);
            var name = Path.GetFileName(path);
            if (file == null) return IsArt(type) ? Placeholder(type, name) : null;
            var text = File.ReadAllText(file);
            if (type == typeof(TextAsset)) return new TextAsset(text) { name = name };
            bool wantsPrefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (!file.EndsWith(".json") || (!wantsPrefab && !typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(Object)))
                return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(text) { name = name } : IsArt(type) ? Placeholder(type, name) : null;
            var json = JToken.Parse(text) as JObject;
            if (json == null) return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(text) { name = name } : null;
            if (wantsPrefab || (type == typeof(Object) && json["components"] != null)) return ReadPrefab(json, name);
            if (type == typeof(Object) && json["$type"] == null) return new TextAsset(text) { name = name };
            return ReadScriptableObject(json, type, name, path);
        }

        static ScriptableObject ReadScriptableObject(JObject json, Type type, string name, string path)
        {
            var t = json["$type"] != null ? FindType((string)json["$type"]) : type;
            if (t == null || t.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(t))
            {
                Debug.LogError($"Resources: '{path}' does not name a ScriptableObject type that can be created (type {t?.FullName ?? (string)json["$type"]}).");
                return null;
            }
            var so = ScriptableObject.Create(t);
            so.name = name;
            s_Cache[Category(type) + ":" + path] = so; // assets that point back at this one find it
            SerializedFields.Read(so, json, LoadRef);
            ScriptableObject.Wake(so);
            return so;
        }

        static Object LoadRef(string path, Type type) => Load(path, type);

        static GameObject ReadPrefab(JObject json, string name)
        {
            GameObject root;
            var refs = new List<Action>();
            bool was = Lifecycle.BuildingAsset;
            Lifecycle.BuildingAsset = true;
            try
            {
                root = BuildObject(json, name, null, refs);
            }
            finally
            {
                Lifecycle.BuildingAsset = was;
            }
            foreach (var fill in refs) fill();
            return root;
        }

        static GameObject BuildObject(JObject json, string fallbackName, Transform parent, List<Action> fills)
        {
            var comps = (json["components"] as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
            bool rect = comps.Any(c => FindType((string)c["type"]) == typeof(RectTransform));
            var go = new GameObject((string)json["name"] ?? fallbackName, rect ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            if (json["active"] != null) go.m_ActiveSelf = (bool)json["active"];
            if (json["layer"] != null) go.layer = (int)json["layer"];
            if (json["tag"] != null) go.tag = (string)json["tag"];
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            foreach (var cj in comps)
            {
                var t = FindType((string)cj["type"]);
                if (t == null || !typeof(Component).IsAssignableFrom(t))
                {
                    Debug.LogError($"Resources: prefab '{go.name}' names an unknown component type '{(string)cj["type"]}'.");
                    continue;
                }
                var c = typeof(Transform).IsAssignableFrom(t) ? go.m_Transform : go.GetComponent(t) ?? go.AddComponent(t);
                var fields = cj["fields"] as JObject;
                if (c == null || fields == null) continue;
                if (cj["enabled"] != null && c is Behaviour b) b.m_Enabled = (bool)cj["enabled"];
                var self = go;
                fills.Add(() => SerializedFields.Read(c, fields, (p, type) => p.StartsWith("#") ? Local(self, p, type) : Load(p, type)));
            }
            if (json["children"] is JArray children)
                foreach (var child in children.OfType<JObject>()) BuildObject(child, "GameObject", go.m_Transform, fills);
            return go;
        }

        // "#a/b": the object a/b under the prefab's root; "#" alone: the root
        static Object Local(GameObject from, string path, Type type)
        {
            var root = from.m_Transform.root;
            var t = path.Length <= 1 ? root : root.Find(path.Substring(1).TrimStart('/'));
            if (t == null) return null;
            if (type == typeof(GameObject)) return t.gameObject;
            return type == typeof(Transform) ? t : t.gameObject.GetComponent(type);
        }

        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (s_Types.TryGetValue(name, out var t)) return t;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = asm.GetType(name);
                if (t != null) break;
            }
            if (t == null)
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    t = types.FirstOrDefault(x => x.Name == name);
                    if (t != null) break;
                }
            return s_Types[name] = t;
        }

        // ---- art placeholders ----
        static bool IsArt(Type t)
            => typeof(Object).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t)
               && t != typeof(GameObject) && t != typeof(TextAsset) && t != typeof(Object);

        static Object Placeholder(Type type, string name)
        {
            Object o;
            if (type == typeof(Sprite)) o = Sprite.Placeholder(name);
            else if (type == typeof(Texture) || type == typeof(Texture2D)) o = new Texture2D(1, 1);
            else if (type == typeof(Material)) o = new Material(Shader.Find("Standard"));
            else if (type.IsAbstract) return null;
            else o = (Object)SerializedFields.NewInstance(type);
            o.name = name;
            return o;
        }
    }
}
