// Stand-in for UnityEngine.Material / Shader / MaterialPropertyBlock: property stores that keep what is set (no rendering).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();

        private Shader() { }

        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // Any non-empty name gives a Shader in this stub, and the same object is returned on
            // later calls. Unity returns null for a shader it cannot find.
            if (!s_Shaders.TryGetValue(name, out var s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
                return id;
            }
        }

        internal static string NameOf(int id)
        {
            lock (s_Ids) foreach (var kv in s_Ids) if (kv.Value == id) return kv.Key;
            return "#" + id;
        }

        public int passCount => 1;
        public bool isSupported => true;
        public int renderQueue { get; set; } = 2000;

        public static void SetGlobalVector(string name, Vector4 value) => s_Globals[name] = value;
        public static void SetGlobalVector(int nameID, Vector4 value) => s_Globals[NameOf(nameID)] = value;
        public static void EnableKeyword(string keyword) => s_Globals["#kw:" + keyword] = true;
        public static void DisableKeyword(string keyword) => s_Globals.Remove("#kw:" + keyword);
        public static bool IsKeywordEnabled(string keyword) => s_Globals.ContainsKey("#kw:" + keyword);
    }

    public class Material : Object
    {
        private Dictionary<string, object> m_Props = new Dictionary<string, object>();
        private HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            m_Props = new Dictionary<string, object>(source.m_Props);
            m_Keywords = new HashSet<string>(source.m_Keywords);
        }

        public Shader shader { get; set; }
        /// <summary>
        /// Stays -1 until it is set in this stub. In Unity, a material left at -1 reports its
        /// shader's render queue.
        /// </summary>
        public int renderQueue { get; set; } = -1;
        public int passCount => shader != null ? shader.passCount : 1;

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        private T Get<T>(string name, T fallback) => m_Props.TryGetValue(name, out var v) && v is T t ? t : fallback;

        /// <summary>
        /// In this stub, any name counts as present once a shader is set, and so does any name
        /// already set on the material. Unity answers only for properties the shader declares.
        /// </summary>
        public bool HasProperty(string name) => m_Props.ContainsKey(name) || shader != null;
        public bool HasProperty(int nameID) => HasProperty(Shader.NameOf(nameID));

        public void SetFloat(string name, float value) => m_Props[name] = value;
        public void SetFloat(int nameID, float value) => m_Props[Shader.NameOf(nameID)] = value;
        public float GetFloat(string name) => m_Props.TryGetValue(name, out var v) ? v switch { float f => f, int i => i, _ => 0f } : 0f;
        public float GetFloat(int nameID) => GetFloat(Shader.NameOf(nameID));
        public void SetInt(string name, int value) => m_Props[name] = (float)value;
        public void SetInt(int nameID, int value) => m_Props[Shader.NameOf(nameID)] = (float)value;
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);
        public void SetColor(string name, Color value) => m_Props[name] = value;
        public void SetColor(int nameID, Color value) => m_Props[Shader.NameOf(nameID)] = value;
        public Color GetColor(string name) => Get(name, new Color(0f, 0f, 0f, 0f));
        public Color GetColor(int nameID) => GetColor(Shader.NameOf(nameID));
        public void SetVector(string name, Vector4 value) => m_Props[name] = value;
        public void SetVector(int nameID, Vector4 value) => m_Props[Shader.NameOf(nameID)] = value;
        public Vector4 GetVector(string name) => Get(name, Vector4.zero);
        public Vector4 GetVector(int nameID) => GetVector(Shader.NameOf(nameID));
        public void SetMatrix(string name, Matrix4x4 value) => m_Props[name] = value;
        public void SetMatrix(int nameID, Matrix4x4 value) => m_Props[Shader.NameOf(nameID)] = value;
        public void SetTexture(string name, Texture value) => m_Props[name] = value;
        public void SetTexture(int nameID, Texture value) => m_Props[Shader.NameOf(nameID)] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public Texture GetTexture(int nameID) => GetTexture(Shader.NameOf(nameID));
        public void SetTextureOffset(string name, Vector2 value) => m_Props[name + "_ST.offset"] = value;
        public Vector2 GetTextureOffset(string name) => Get(name + "_ST.offset", Vector2.zero);
        public void SetTextureScale(string name, Vector2 value) => m_Props[name + "_ST.scale"] = value;
        public Vector2 GetTextureScale(string name) => Get(name + "_ST.scale", Vector2.one);

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);

        /// <summary>
        /// Only checks that the pass index is in range in this stub. In Unity, a successful call
        /// also sets up the GPU to render with that pass.
        /// </summary>
        public bool SetPass(int pass) => pass >= 0 && pass < passCount;

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) return;
            foreach (var kv in mat.m_Props) m_Props[kv.Key] = kv.Value;
            m_Keywords = new HashSet<string>(mat.m_Keywords);
        }

        internal override Object CloneStandIn() => new Material(this);
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public bool isEmpty => m_Props.Count == 0;
        public void Clear() => m_Props.Clear();
        public void SetFloat(string name, float value) => m_Props[name] = value;
        public void SetFloat(int nameID, float value) => m_Props[Shader.NameOf(nameID)] = value;
        public float GetFloat(string name) => m_Props.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetColor(string name, Color value) => m_Props[name] = value;
        public void SetVector(string name, Vector4 value) => m_Props[name] = value;
        public void SetTexture(string name, Texture value) => m_Props[name] = value;
    }
}
