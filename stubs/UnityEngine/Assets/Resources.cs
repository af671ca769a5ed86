// Stand-in for UnityEngine.Resources: loads files under UnityStandIn.Engine.ResourcesRoot (text/bytes, images, ScriptableObjects as JSON, prefabs) and registered providers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }

    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        private static readonly string[] s_ImageExt = { ".png", ".jpg", ".jpeg" };

        internal static void ClearCache() => s_Cache.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/').Trim('/');
            var key = (path, systemTypeInstance);
            if (s_Cache.TryGetValue(key, out var cached) && cached != null) return cached;
            Object obj = ResourceProviders.Provide(path, systemTypeInstance) ?? LoadFile(path, systemTypeInstance);
            if (obj != null && !systemTypeInstance.IsInstanceOfType(obj)) obj = null;
            // GameObjects are never cached, so in this stub each Load of a prefab builds a new
            // tree. In Unity, repeated Loads return the same prefab asset.
            if (obj != null && !(obj is GameObject)) s_Cache[key] = obj;
            return obj;
        }

        private static IEnumerable<string> Candidates(string path)
        {
            string full = Path.Combine(Engine.ResourcesRoot, path);
            string dir = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (dir == null || !Directory.Exists(dir)) yield break;
            foreach (var f in Directory.EnumerateFiles(dir, stem + ".*").OrderBy(f => f, StringComparer.Ordinal))
                if (Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")) yield return f;
        }

        private static Object LoadFile(string path, Type type)
        {
            foreach (var file in Candidates(path))
            {
                Object o = Make(file, type);
                if (o != null) return o;
            }
            return null;
        }

        private static Object Make(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            bool any = type == typeof(Object);
            byte[] data = File.ReadAllBytes(file);
            if (s_ImageExt.Contains(ext))
            {
                var tex = new Texture2D(2, 2) { name = name };
                tex.LoadImage(data);
                if (type == typeof(Sprite)) { var s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)); s.name = name; return s; }
                return any || type.IsAssignableFrom(typeof(Texture2D)) ? tex : null;
            }
            if (ext == ".prefab")
            {
                var prefab = Prefab.Read(new TextAsset(data).text, name);
                return any || type == typeof(GameObject) ? prefab : (typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var so = ScriptableObject.CreateInstance(type);
                if (so == null) return null;
                JsonUtility.FromJsonOverwrite(new TextAsset(data).text, so);
                so.name = name;
                return so;
            }
            if (any || type == typeof(TextAsset)) return new TextAsset(data) { name = name };
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(Engine.ResourcesRoot, (path ?? "").Replace('\\', '/').Trim('/'));
            var result = new List<Object>();
            if (!Directory.Exists(dir)) return result.ToArray();
            foreach (var f in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal))
            {
                string rel = Path.GetRelativePath(Engine.ResourcesRoot, f).Replace('\\', '/');
                rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                Object o = Load(rel, systemTypeInstance);
                if (o != null && !result.Contains(o)) result.Add(o);
            }
            return result.ToArray();
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest();
            AsyncOps.CompleteAfterFrames(r, 1, () => r.m_Asset = Load(path, type));
            return r;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfTypeAll(Type type)
            => Engine.FindObjects(type, true).Concat(s_Cache.Values.Where(o => o != null && type.IsInstanceOfType(o))).Distinct().ToArray();

        public static T GetBuiltinResource<T>(string path) where T : Object => (T)GetBuiltinResource(typeof(T), path);
        public static Object GetBuiltinResource(Type type, string path)
        {
            // Each call makes a new size-14 Font in this stub, and a Material is made for any
            // path. Unity returns its one shared built-in asset and gives null for a name it does
            // not ship.
            if (type == typeof(Font)) return Font.CreateDynamicFontFromOSFont(Path.GetFileNameWithoutExtension(path), 14);
            if (type == typeof(Shader)) return Shader.Find(path);
            if (type == typeof(Material)) return new Material(Shader.Find(path)) { name = path };
            return Load(path, type);
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload == null) return;
            foreach (var k in s_Cache.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToList()) s_Cache.Remove(k);
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            // After one frame, this stub drops only cache entries whose object was already
            // destroyed. Unity unloads every asset that nothing references.
            AsyncOps.CompleteAfterFrames(op, 1, () => { foreach (var k in s_Cache.Where(kv => kv.Value == null).Select(kv => kv.Key).ToList()) s_Cache.Remove(k); });
            return op;
        }
    }
}

namespace UnityStandIn
{
    /// <summary>Lets the Player (or another stand-in) supply what Resources.Load returns for a path, e.g. prefabs built in code.</summary>
    public static class ResourceProviders
    {
        private static readonly List<Func<string, Type, UnityEngine.Object>> s_Providers = new List<Func<string, Type, UnityEngine.Object>>();

        public static void Add(Func<string, Type, UnityEngine.Object> provider) { if (provider != null) s_Providers.Add(provider); }
        public static void Remove(Func<string, Type, UnityEngine.Object> provider) => s_Providers.Remove(provider);

        internal static UnityEngine.Object Provide(string path, Type type)
        {
            foreach (var p in s_Providers.ToArray())
            {
                var o = p(path, type);
                if (o != null) return o;
            }
            return null;
        }
    }
}
