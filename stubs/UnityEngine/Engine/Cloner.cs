// Stand-in for Unity's Instantiate: deep copy of a GameObject tree and its components' serialized fields, inner references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

using Object = UnityEngine.Object;

namespace UnityStandIn
{
    public static class Cloner
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcGo == null) return CloneAsset(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            Lifecycle.Suspend();
            try
            {
                copy = CopyTree(srcGo, map);
                copy.m_Name = srcGo.m_Name + "(Clone)";
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, sc.GetType(), map);
                Transform t = copy.m_Transform, st = srcGo.m_Transform;
                if (position.HasValue)
                {
                    if (parent != null) t.SetParent(parent, false);
                    t.position = position.Value;
                    t.rotation = rotation ?? Quaternion.identity;
                }
                else if (parent != null)
                {
                    if (worldPositionStays) { t.SetLocalPositionStandIn(st.position); t.m_LocalRotation = st.rotation; t.m_LocalScale = st.lossyScale; }
                    t.SetParent(parent, worldPositionStays);
                }
                else if (st.m_Parent != null) { t.SetLocalPositionStandIn(st.position); t.m_LocalRotation = st.rotation; t.m_LocalScale = st.lossyScale; }
                if (parent == null) copy.MoveToScene(SceneManager.ActiveSceneHandle);
            }
            finally { Lifecycle.Resume(); }
            Lifecycle.RefreshHierarchy(copy);
            return original is Component oc ? (Object)map[oc] : copy;
        }

        private static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            Transform st = src.m_Transform;
            Transform t = st is RectTransform srt ? (Transform)srt.CopyRectStandIn() : (Transform)Activator.CreateInstance(typeof(Transform), true);
            var go = new GameObject(src.m_Name, t, true);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            go.hideFlags = src.hideFlags;
            t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
            map[src] = go;
            map[st] = t;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                nc.hideFlags = c.hideFlags;
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in st.m_Children)
            {
                if (ch.m_Destroyed) continue;
                GameObject cc = CopyTree(ch.m_GameObject, map);
                cc.m_Transform.m_Parent = t;
                t.m_Children.Add(cc.m_Transform);
                Engine.UnregisterGameObject(cc);
                Engine.RegisterGameObject(cc);
            }
            return go;
        }

        private static Object CloneAsset(Object original)
        {
            Object copy;
            if (original is ScriptableObject so)
            {
                // Awake and OnEnable run inside CreateInstance, before CopyFields, so they see
                // default field values; Unity runs them on the clone after its data has been
                // copied.
                var n = ScriptableObject.CreateInstance(so.GetType());
                CopyFields(so, n, so.GetType(), null);
                copy = n;
            }
            else copy = original.CloneStandIn();
            copy.m_Name = original.m_Name + "(Clone)";
            return copy;
        }

        private static readonly Dictionary<Type, FieldInfo[]> s_CloneFields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable kind.</summary>
        internal static FieldInfo[] SerializedFields(Type type) => Fields(type, false);

        /// <summary>
        /// What Instantiate copies: the serialized fields, and for engine/plug-in stand-ins (types outside the script assembly,
        /// whose state Unity keeps natively) also their private fields of serializable kinds.
        /// </summary>
        internal static FieldInfo[] CloneFields(Type type) => Fields(type, true);

        private static FieldInfo[] Fields(Type type, bool engineState)
        {
            var cache = engineState ? s_CloneFields : s_Fields;
            lock (cache)
            {
                if (cache.TryGetValue(type, out var fs)) return fs;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                     && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    bool standIn = engineState && t.Assembly.GetName().Name != "Assembly-CSharp";
                    foreach (var f in t.GetFields(Flags))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                        if (!f.IsPublic && !standIn && !f.IsDefined(typeof(SerializeField), true)) continue;
                        // Auto-property backing fields of script types are skipped even when
                        // marked [field: SerializeField]; Unity serializes such backing fields.
                        if (f.Name.Contains("k__BackingField") && !standIn) continue;
                        if (!IsSerializableType(f.FieldType)) continue;
                        list.Add(f);
                    }
                }
                fs = list.ToArray();
                cache[type] = fs;
                return fs;
            }
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // A jagged array such as int[][] passes here because every level has rank 1, and
            // List<List<T>> passes below in the same way; Unity does not serialize collections of
            // collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            // Interface fields and abstract non-Object fields are dropped; Unity copies them when
            // they carry [SerializeReference].
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !typeof(Object).IsAssignableFrom(t)) return false;
            if (t.IsGenericTypeDefinition) return false;
            if (t.IsValueType) return t.Namespace != null && t.Namespace.StartsWith("UnityEngine") || t.IsSerializable;
            return t.IsSerializable && !(t.Namespace ?? "").StartsWith("System");
        }

        private static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            foreach (var f in CloneFields(type))
            {
                try { f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0)); }
                catch (Exception e) { Debug.LogWarning($"Instantiate: could not copy {type.Name}.{f.Name}: {e.Message}"); }
            }
        }

        private static object CopyValue(object value, Type declared, Dictionary<object, object> map, int depth)
        {
            // A null field stays null in the copy; Unity's serializer fills a null field of a
            // serializable class type with a new instance.
            if (value == null) return null;
            if (value is Object uo) return map != null && map.TryGetValue(uo, out var m) ? m : uo;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (depth > 10) return value;
            if (value is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), t.GetElementType(), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value) nl.Add(CopyValue(item, t.GetGenericArguments()[0], map, depth + 1));
                return nl;
            }
            if (t.IsValueType)
            {
                if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) return value;
                object boxed = Activator.CreateInstance(t);
                CopyFields(value, boxed, t, map);
                return boxed;
            }
            if (!t.IsSerializable) return value;
            // The copy is made from the value's runtime type, so a derived instance keeps its
            // derived fields; Unity's plain serialization uses the declared field type and drops
            // them.
            object copy;
            try { copy = Activator.CreateInstance(t, true); }
            catch { copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
            CopyFieldsDeep(value, copy, t, map, depth + 1);
            return copy;
        }

        private static void CopyFieldsDeep(object src, object dst, Type type, Dictionary<object, object> map, int depth)
        {
            foreach (var f in CloneFields(type))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
        }

    }
}
