// Stand-in for UnityEngine.AssetBundle, its requests and AssetBundleManifest. On disk a bundle is a zip file (or a folder) of asset files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// A bundle of assets. Format: a zip archive (or a plain folder) whose entries are the asset files,
    /// named by their lower-case paths (e.g. "assets/bundles/data/cards.json"). Entries ending in ".unity"
    /// are scenes. An asset is found by its full path, or by its file name with or without extension
    /// (case-insensitive). What an entry becomes depends on the asked type and its extension: text
    /// (.txt .json .bytes ...) a TextAsset, images a Texture2D or Sprite, "AssetBundleManifest" (any
    /// extension) an AssetBundleManifest, .anim an AnimationClip, .controller a RuntimeAnimatorController,
    /// audio an AudioClip; a ScriptableObject type is made and filled from the entry's JSON.
    /// </summary>
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();

        readonly Dictionary<string, Func<byte[]>> entries = new Dictionary<string, Func<byte[]>>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        readonly List<Object> made = new List<Object>();
        string source;
        ZipArchive zip;

        AssetBundle() { }

        public bool isStreamedSceneAssetBundle => entries.Count > 0 && entries.Keys.All(k => k.EndsWith(".unity", StringComparison.OrdinalIgnoreCase));

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => loaded.ToArray();

        // ---- loading ----

        public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0, 0);
        public static AssetBundle LoadFromFile(string path, uint crc) => LoadFromFile(path, crc, 0);
        /// <summary>
        /// crc is ignored, so no checksum is verified. Unity fails the load when a non-zero crc
        /// does not match the bundle's content.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            try
            {
                var full = Path.GetFullPath(path);
                if (loaded.Any(b => b.source == full))
                {
                    Debug.LogError($"The AssetBundle '{path}' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
                AssetBundle bundle;
                if (Directory.Exists(full)) bundle = FromFolder(full);
                else if (File.Exists(full)) bundle = FromZip(new FileStream(full, FileMode.Open, FileAccess.Read, FileShare.Read), (long)offset);
                else
                {
                    Debug.LogError($"Unable to open archive file: {path}");
                    return null;
                }
                if (bundle == null)
                {
                    Debug.LogError($"Failed to read data for the AssetBundle '{path}'.");
                    return null;
                }
                bundle.source = full;
                bundle.name = Path.GetFileName(full);
                loaded.Add(bundle);
                return bundle;
            }
            catch (Exception ex)
            {
                Debug.LogError($"Failed to read data for the AssetBundle '{path}': {ex.Message}");
                return null;
            }
        }

        public static AssetBundle LoadFromMemory(byte[] binary) => LoadFromMemory(binary, 0);
        /// <summary>
        /// crc is ignored here too, and the data is not checked against it.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc)
        {
            if (binary == null || binary.Length == 0) return null;
            AssetBundle bundle;
            try { bundle = FromZip(new MemoryStream(binary, false), 0); }
            catch (Exception) { bundle = null; }
            if (bundle == null) { Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'."); return null; }
            loaded.Add(bundle);
            return bundle;
        }

        public static AssetBundle LoadFromStream(Stream stream) => LoadFromStream(stream, 0);
        public static AssetBundle LoadFromStream(Stream stream, uint crc)
        {
            // The whole stream is copied into memory first and then read as LoadFromMemory would
            // read it. Unity reads from the stream as assets are needed, so the stream must stay
            // open and seekable while the bundle is loaded.
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            return LoadFromMemory(ms.ToArray(), crc);
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => LoadFromFileAsync(path, 0, 0);
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) => LoadFromFileAsync(path, crc, 0);
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset)
        {
            var request = new AssetBundleCreateRequest { loader = () => LoadFromFile(path, crc, offset) };
            UnityStandIn.AsyncOps.CompleteAfterFrames(request, 1, request.Finish);
            return request;
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => LoadFromMemoryAsync(binary, 0);
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc)
        {
            var request = new AssetBundleCreateRequest { loader = () => LoadFromMemory(binary, crc) };
            UnityStandIn.AsyncOps.CompleteAfterFrames(request, 1, request.Finish);
            return request;
        }

        static AssetBundle FromFolder(string folder)
        {
            var bundle = new AssetBundle();
            foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                var rel = Path.GetRelativePath(folder, file).Replace('\\', '/').ToLowerInvariant();
                var f = file;
                bundle.entries[rel] = () => File.ReadAllBytes(f);
            }
            return bundle;
        }

        static AssetBundle FromZip(Stream stream, long offset)
        {
            if (offset > 0)
            {
                var ms = new MemoryStream();
                stream.Seek(offset, SeekOrigin.Begin);
                stream.CopyTo(ms);
                stream.Dispose();
                ms.Position = 0;
                stream = ms;
            }
            var zip = new ZipArchive(stream, ZipArchiveMode.Read, false);
            var bundle = new AssetBundle { zip = zip };
            foreach (var e in zip.Entries)
            {
                if (e.FullName.EndsWith("/")) continue;
                var entry = e;
                bundle.entries[e.FullName.Replace('\\', '/').ToLowerInvariant()] = () =>
                {
                    lock (zip)
                    {
                        using var s = entry.Open();
                        var ms = new MemoryStream();
                        s.CopyTo(ms);
                        return ms.ToArray();
                    }
                };
            }
            return bundle;
        }

        // ---- contents ----

        public string[] GetAllAssetNames() => entries.Keys.Where(k => !k.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)).OrderBy(k => k, StringComparer.Ordinal).ToArray();
        public string[] GetAllScenePaths() => entries.Keys.Where(k => k.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)).OrderBy(k => k, StringComparer.Ordinal).ToArray();
        public bool Contains(string name) => Find(name) != null;

        string Find(string name)
        {
            if (string.IsNullOrEmpty(name) || zipDisposed) return null;
            var n = name.Replace('\\', '/');
            if (entries.ContainsKey(n)) return entries.Keys.First(k => string.Equals(k, n, StringComparison.OrdinalIgnoreCase));
            foreach (var k in entries.Keys.OrderBy(k => k, StringComparer.Ordinal))
            {
                var file = k.Substring(k.LastIndexOf('/') + 1);
                var dot = file.LastIndexOf('.');
                var stem = dot > 0 ? file.Substring(0, dot) : file;
                if (string.Equals(file, n, StringComparison.OrdinalIgnoreCase) || string.Equals(stem, n, StringComparison.OrdinalIgnoreCase)
                    || k.EndsWith("/" + n, StringComparison.OrdinalIgnoreCase))
                    return k;
            }
            return null;
        }

        bool zipDisposed;

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
            if (name.Length == 0) throw new ArgumentException("The input asset name cannot be empty.");
            var key = Find(name);
            return key == null ? null : Make(key, type ?? typeof(Object));
        }

        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).OfType<T>().ToArray();
        public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
        public Object[] LoadAllAssets(Type type)
        {
            var list = new List<Object>();
            foreach (var k in GetAllAssetNames())
            {
                var o = Make(k, type);
                if (o != null && type.IsInstanceOfType(o)) list.Add(o);
            }
            return list.ToArray();
        }

        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            // Only the main asset is returned. Unity also returns the sub-assets stored with it,
            // such as the sprites cut from a texture.
            var a = LoadAsset<T>(name);
            return a == null ? new T[0] : new[] { a };
        }

        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => LoadAssetAsync(name, typeof(T));
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest { loader = () => { var a = LoadAsset(name, type); return a == null ? new Object[0] : new[] { a }; } };
            UnityStandIn.AsyncOps.CompleteAfterFrames(request, 1, request.Finish);
            return request;
        }

        public AssetBundleRequest LoadAllAssetsAsync() => LoadAllAssetsAsync(typeof(Object));
        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object => LoadAllAssetsAsync(typeof(T));
        public AssetBundleRequest LoadAllAssetsAsync(Type type)
        {
            var request = new AssetBundleRequest { loader = () => LoadAllAssets(type) };
            UnityStandIn.AsyncOps.CompleteAfterFrames(request, 1, request.Finish);
            return request;
        }

        Object Make(string key, Type type)
        {
            if (cache.TryGetValue((key, type), out var cached) && cached != null) return cached;
            // An entry already made as another (compatible) type is returned as that object.
            foreach (var kv in cache)
                if (kv.Key.Item1 == key && kv.Value != null && type.IsInstanceOfType(kv.Value)) return kv.Value;
            Object obj;
            try { obj = UnityStandIn.BundleAssets.Make(entries[key](), key, type); }
            catch (Exception ex)
            {
                Debug.LogError($"AssetBundle '{name}': can't load '{key}' as {type.Name}: {ex.Message}");
                obj = null;
            }
            if (obj != null)
            {
                cache[(key, type)] = obj;
                made.Add(obj);
            }
            return obj;
        }

        // ---- unloading ----

        public void Unload(bool unloadAllLoadedObjects)
        {
            // GameObjects and Components made from the bundle are kept alive here. Unity's
            // Unload(true) also destroys prefabs loaded from the bundle.
            if (unloadAllLoadedObjects)
                foreach (var o in made)
                    if (o != null && !(o is GameObject) && !(o is Component)) DestroyImmediate(o, true);
            made.Clear();
            cache.Clear();
            zip?.Dispose();
            zip = null;
            zipDisposed = true;
            entries.Clear();
            loaded.Remove(this);
            DestroyImmediate(this, true);
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (var b in loaded.ToArray()) b.Unload(unloadAllObjects);
        }
    }

    /// <summary>Done on a later frame; reading assetBundle before then loads it at once (as Unity).</summary>
    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal Func<AssetBundle> loader;
        AssetBundle bundle;
        bool finished;

        internal void Finish()
        {
            if (finished) return;
            finished = true;
            bundle = loader?.Invoke();
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!finished) { Finish(); UnityStandIn.AsyncOps.Complete(this); }
                return bundle;
            }
        }
    }

    /// <summary>Done on a later frame; reading asset before then loads it at once (as Unity).</summary>
    public class AssetBundleRequest : AsyncOperation
    {
        internal Func<Object[]> loader;
        Object[] result = new Object[0];
        bool finished;

        internal void Finish()
        {
            if (finished) return;
            finished = true;
            result = loader?.Invoke() ?? new Object[0];
        }

        Object[] Result
        {
            get
            {
                if (!finished) { Finish(); UnityStandIn.AsyncOps.Complete(this); }
                return result;
            }
        }

        public Object asset => Result.Length > 0 ? Result[0] : null;
        public Object[] allAssets => Result;
    }

    /// <summary>
    /// The bundles and their direct dependencies. Stored in a bundle as a JSON entry named
    /// "AssetBundleManifest" (e.g. assetbundlemanifest.json): {"bundles": {"a": ["b"], "b": []}, "variants": []}
    /// (a bare object of name -> dependency list is read too).
    /// </summary>
    public class AssetBundleManifest : Object
    {
        internal readonly Dictionary<string, string[]> direct = new Dictionary<string, string[]>();
        internal readonly List<string> variants = new List<string>();

        public string[] GetAllAssetBundles() => direct.Keys.OrderBy(k => k, StringComparer.Ordinal).ToArray();
        public string[] GetAllAssetBundlesWithVariant() => variants.ToArray();
        public string[] GetDirectDependencies(string assetBundleName) =>
            direct.TryGetValue(assetBundleName ?? "", out var d) ? (string[])d.Clone() : new string[0];

        public string[] GetAllDependencies(string assetBundleName)
        {
            var result = new List<string>();
            var seen = new HashSet<string> { assetBundleName };
            var queue = new Queue<string>(GetDirectDependencies(assetBundleName));
            while (queue.Count > 0)
            {
                var d = queue.Dequeue();
                if (!seen.Add(d)) continue;
                result.Add(d);
                foreach (var dd in GetDirectDependencies(d)) queue.Enqueue(dd);
            }
            return result.ToArray();
        }


        internal static AssetBundleManifest Parse(string json)
        {
            var m = new AssetBundleManifest { name = "AssetBundleManifest" };
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            var bundles = root.TryGetProperty("bundles", out var b) ? b : root;
            foreach (var p in bundles.EnumerateObject())
            {
                if (p.Value.ValueKind != JsonValueKind.Array) continue;
                m.direct[p.Name] = p.Value.EnumerateArray().Select(x => x.GetString()).ToArray();
            }
            if (root.TryGetProperty("variants", out var v) && v.ValueKind == JsonValueKind.Array)
                m.variants.AddRange(v.EnumerateArray().Select(x => x.GetString()));
            return m;
        }
    }
}
