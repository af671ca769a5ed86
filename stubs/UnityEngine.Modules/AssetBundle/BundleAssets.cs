// Stand-in for Unity's asset import inside bundles: what an asset file in a bundle becomes, by asked type and extension.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace UnityStandIn
{
    public static class BundleAssets
    {
        static readonly string[] TextExt = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt", ".md", ".asset" };
        static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg" };
        static readonly string[] AudioExt = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };

        /// <summary>Makes the object an entry's bytes stand for, as <paramref name="type"/> (null when it can't be one).</summary>
        public static UnityEngine.Object Make(byte[] data, string entryName, Type type)
        {
            var file = entryName.Substring(entryName.LastIndexOf('/') + 1);
            var ext = Path.GetExtension(file).ToLowerInvariant();
            var stem = Path.GetFileNameWithoutExtension(file);
            bool any = type == typeof(UnityEngine.Object);

            // In Unity a bundle's manifest is a serialized object stored under the name
            // AssetBundleManifest; here it is rebuilt by parsing the entry's bytes as UTF-8 text.
            if (stem.Equals("AssetBundleManifest", StringComparison.OrdinalIgnoreCase) && (any || type == typeof(AssetBundleManifest)))
                return AssetBundleManifest.Parse(Encoding.UTF8.GetString(data));
            if (type == typeof(AssetBundleManifest)) return null;

            if (ImageExt.Contains(ext))
            {
                if (type == typeof(Sprite)) return MakeSprite(data, stem);
                if (any || type.IsAssignableFrom(typeof(Texture2D))) return MakeTexture(data, stem);
                return null;
            }
            if (AudioExt.Contains(ext))
                return any || type == typeof(AudioClip) ? MakeAudio(data, stem, ext) : null;
            if (ext == ".anim" || type == typeof(AnimationClip))
                return any || type == typeof(AnimationClip) || type == typeof(Motion) ? MakeClip(data, stem) : null;
            if (ext == ".controller" || type == typeof(RuntimeAnimatorController))
                return any || type == typeof(RuntimeAnimatorController) ? MakeController(data, stem) : null;
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var so = ScriptableObject.CreateInstance(type);
                if (so == null) return null;
                // Unity loads a bundled ScriptableObject from its serialized asset data; here a
                // fresh instance is filled from the entry read as JsonUtility JSON, so any field
                // absent from that JSON keeps its default.
                JsonUtility.FromJsonOverwrite(Encoding.UTF8.GetString(data), so);
                so.name = stem;
                return so;
            }
            if (any || type == typeof(TextAsset))
                return ext == ".unity" ? null : MakeText(data, stem);
            return null;
        }

        static TextAsset MakeText(byte[] data, string name)
        {
            var t = new TextAsset(data);
            t.name = name;
            return t;
        }

        static Texture2D MakeTexture(byte[] data, string name)
        {
            var tex = new Texture2D(2, 2);
            tex.LoadImage(data);
            tex.name = name;
            return tex;
        }

        static Sprite MakeSprite(byte[] data, string name)
        {
            var tex = MakeTexture(data, name);
            var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>WAV: length from its header; other formats: a clip of unknown (zero) length.</summary>
        static AudioClip MakeAudio(byte[] data, string name, string ext)
        {
            // Unlike an imported Unity clip, only a RIFF WAV gets its real channels, rate and
            // length; other audio formats become silent clips of 44100 Hz, one channel and zero
            // samples, so their length is 0.
            int channels = 1, frequency = 44100, samples = 0;
            if (ext == ".wav" && data.Length >= 44 && Encoding.ASCII.GetString(data, 0, 4) == "RIFF")
            {
                int pos = 12;
                int bits = 16;
                while (pos + 8 <= data.Length)
                {
                    var id = Encoding.ASCII.GetString(data, pos, 4);
                    int size = BitConverter.ToInt32(data, pos + 4);
                    if (id == "fmt ")
                    {
                        channels = BitConverter.ToInt16(data, pos + 10);
                        frequency = BitConverter.ToInt32(data, pos + 12);
                        bits = BitConverter.ToInt16(data, pos + 22);
                    }
                    else if (id == "data")
                    {
                        samples = size / Math.Max(1, channels * bits / 8);
                        break;
                    }
                    pos += 8 + size + (size & 1);
                }
            }
            return AudioClip.Create(name, samples, Math.Max(1, channels), frequency, false);
        }

        /// <summary>.anim: JSON {"length": 1.0, "loop": false, "events": [{"time": 0.5, "functionName": "X", "stringParameter": "..."}]}.</summary>
        static AnimationClip MakeClip(byte[] data, string name)
        {
            // A Unity clip in a bundle is a serialized asset with curves; this one is read from
            // JSON and carries only a length, a loop flag and events, with no curves.
            var clip = new AnimationClip { name = name };
            if (data.Length == 0) return clip;
            using var doc = JsonDocument.Parse(data);
            var root = doc.RootElement;
            if (root.TryGetProperty("length", out var l)) clip.explicitLength = l.GetSingle();
            if (root.TryGetProperty("loop", out var lp)) clip.isLoopingClip = lp.GetBoolean();
            if (root.TryGetProperty("events", out var evs))
                foreach (var e in evs.EnumerateArray())
                {
                    var ev = new AnimationEvent
                    {
                        time = e.TryGetProperty("time", out var t) ? t.GetSingle() : 0f,
                        functionName = e.TryGetProperty("functionName", out var f) ? f.GetString() : null,
                        stringParameter = e.TryGetProperty("stringParameter", out var s) ? s.GetString() : null,
                        floatParameter = e.TryGetProperty("floatParameter", out var fp) ? fp.GetSingle() : 0f,
                        intParameter = e.TryGetProperty("intParameter", out var ip) ? ip.GetInt32() : 0,
                    };
                    clip.AddEvent(ev);
                }
            return clip;
        }

        /// <summary>
        /// .controller: JSON {"states": [{"name": "Show", "clip": {"name": "show", "length": 0.5}, "loop": false, "next": "Idle"}],
        /// "transitions": [{"from": null, "parameter": "Hide", "to": "Hide"}], "parameters": [{"name": "Hide", "type": "Trigger"}]}.
        /// </summary>
        static RuntimeAnimatorController MakeController(byte[] data, string name)
        {
            // A Unity controller in a bundle is a serialized asset; here states, transitions and
            // parameters come from JSON, and a parameter type missing or not matching an enum name
            // falls back to Trigger.
            var c = new RuntimeAnimatorController(name);
            if (data.Length == 0) return c;
            using var doc = JsonDocument.Parse(data);
            var root = doc.RootElement;
            if (root.TryGetProperty("states", out var states))
                foreach (var s in states.EnumerateArray())
                {
                    AnimationClip clip = null;
                    if (s.TryGetProperty("clip", out var cj) && cj.ValueKind == JsonValueKind.Object)
                        clip = MakeClip(Encoding.UTF8.GetBytes(cj.GetRawText()), cj.TryGetProperty("name", out var cn) ? cn.GetString() : s.GetProperty("name").GetString());
                    var st = c.AddState(s.GetProperty("name").GetString(), clip,
                        s.TryGetProperty("next", out var n) && n.ValueKind == JsonValueKind.String ? n.GetString() : null);
                    if (s.TryGetProperty("loop", out var lp)) st.Loop = lp.GetBoolean();
                    if (s.TryGetProperty("speed", out var sp)) st.Speed = sp.GetSingle();
                    if (s.TryGetProperty("tag", out var tg)) st.Tag = tg.GetString();
                }
            if (root.TryGetProperty("transitions", out var trs))
                foreach (var t in trs.EnumerateArray())
                    c.AddTransition(t.TryGetProperty("from", out var f) && f.ValueKind == JsonValueKind.String ? f.GetString() : null,
                        t.GetProperty("parameter").GetString(), t.GetProperty("to").GetString());
            if (root.TryGetProperty("parameters", out var ps))
                foreach (var p in ps.EnumerateArray())
                    c.AddParameter(p.GetProperty("name").GetString(),
                        Enum.TryParse<AnimatorControllerParameterType>(p.TryGetProperty("type", out var ty) ? ty.GetString() : "Trigger", out var pt) ? pt : AnimatorControllerParameterType.Trigger);
            return c;
        }
    }
}
