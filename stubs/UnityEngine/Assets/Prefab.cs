// Stand-in for Unity's prefab assets: a ".prefab" file under Resources (or in a bundle) is JSON naming the objects and components of the tree.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace UnityStandIn
{
    /// <summary>
    /// Format: {"name": "Root", "active": true, "components": ["Canvas", "UnityEngine.UI.RawImage", "ZenviRen.SomeView"],
    /// "children": [ {...}, ... ]}. A component is named by its full type name or by its class name in UnityEngine /
    /// UnityEngine.UI, or given as {"type": name, "fields": {...}}: its serialized fields, read as JsonUtility reads them.
    /// A Text has the built-in font, as the editor gives every Text it makes (Text.Reset). The tree is an asset: it is in
    /// no scene and its scripts don't come alive until it is instantiated.
    /// </summary>
    public static class Prefab
    {
        public static GameObject Read(string json, string name)
        {
            Lifecycle.Suspend();
            try { return Build(JObject.Parse(json), null, name); }
            finally { Lifecycle.Resume(); }
        }

        private static GameObject Build(JObject node, Transform parent, string fallbackName)
        {
            var entries = (node["components"] as JArray)?.ToArray() ?? Array.Empty<JToken>();
            var components = entries.Select(c => c is JObject o ? (string)o["type"] : (string)c).ToArray();
            var types = components.Select(FindType).ToArray();
            bool rect = types.Any(t => t != null && (typeof(RectTransform).IsAssignableFrom(t) || t.Namespace == "UnityEngine.UI" || t.Name == "Canvas"));
            var go = new GameObject((string)node["name"] ?? fallbackName, rect ? new RectTransform() : new Transform(), false);
            go.m_ActiveSelf = (bool?)node["active"] ?? true;
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            for (int i = 0; i < types.Length; i++)
            {
                if (types[i] == null) Debug.LogError($"Prefab {fallbackName}: no component type '{components[i]}'");
                else
                {
                    var component = go.AddComponent(types[i]);
                    var font = types[i].GetProperty("font");
                    if (font?.PropertyType == typeof(Font)) font.SetValue(component, Resources.GetBuiltinResource<Font>("Arial.ttf"));
                    if (entries[i] is JObject entry && entry["fields"] is JObject fields) JsonUtility.FromJsonOverwrite(fields.ToString(), component);
                }
            }
            foreach (JObject child in (node["children"] as JArray ?? new JArray()).OfType<JObject>()) Build(child, go.m_Transform, "GameObject");
            return go;
        }

        private static Type FindType(string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = assembly.GetType(name) ?? assembly.GetType("UnityEngine." + name) ?? assembly.GetType("UnityEngine.UI." + name);
                if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
            }
            return null;
        }
    }
}
