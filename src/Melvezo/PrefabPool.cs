/*
 * Loads prefabs from Resources by name and keeps one pool per name of idle, inactive instances.
 * Spawn takes a pooled instance or makes one, and Instantiate always makes a fresh copy that can't
 * be despawned; a PrefabTag on each copy records the prefab name and whether it belongs to a pool.
 * Despawn reads that tag to find the pool, clears per-use references, parks the object under a
 * hidden inactive holder and stores it. Inject uses a per-type reflection cache to fill [Prefab]
 * fields and properties with spawned or instantiated objects. Uninject clears those members and
 * despawns or destroys the objects.
 */
using UnityEngine;
using System;
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Melvezo
{
    public partial class PrefabPool
    {
        private partial class Pool
        {
            /// <summary>
            /// Key of this pool in pools and the path given to Resources.Load; it is copied into
            /// each instance's PrefabTag.PrefabName so Despawn can find the pool again.
            /// </summary>
            public string Name;

            public Pool()
            {
                Instances = new List<GameObject>();
            }
        }

        /// <summary>
        /// Reflection cache for one runtime type: the PrefabInfo of every [Prefab] member found on
        /// the type and on each of its base types.
        /// </summary>
        private class ClassInfo
        {
            public Type Type;
            public List<PrefabInfo> PrefabInfoes = new List<PrefabInfo>();
        }

        /// <summary>
        /// Settings copied from one member's PrefabAttribute; PropertyInfo or FieldInfo is set
        /// depending on the member kind, and both stay null for other members.
        /// </summary>
        private class PrefabInfo
        {
            public MemberInfo MemberInfo;
            public PropertyInfo PropertyInfo;
            public FieldInfo FieldInfo;
            public bool UsePool;
            /// <summary>
            /// RawName, not PrefabName, keys the per-injection dictionaries, so members named
            /// "Enemy#a" and "Enemy#b" get two objects from one pool, while two members with the
            /// same RawName share one object.
            /// </summary>
            public string RawName;
            public string PrefabName;
            public string Id;
            public string ParentPath;
            public string InstanceName;
            public string ChildPath;
            public bool DoNotInitializeTransform;
        }

        /// <summary>
        /// Filled by GetOrCreatePool on the first successful load of a name; entries leave only
        /// through Unload and UnloadAll.
        /// </summary>
        private static Dictionary<string, Pool> pools;
        /// <summary>
        /// Filled lazily by Inject, one entry per runtime type; emptied only by Cleanup.
        /// </summary>
        private static Dictionary<Type, ClassInfo> classInfoes;

        static PrefabPool()
        {
            pools = new Dictionary<string, Pool>();
            classInfoes = new Dictionary<Type, ClassInfo>();
            spawnedPrefabs = new Dictionary<string, GameObject>();
            instantiatedPrefabs = new Dictionary<string, GameObject>();
        }

        /// <summary>
        /// Created lazily on first use; after Cleanup destroys it, the next access creates a
        /// new one.
        /// </summary>
        public static GameObject PoolObject => poolObj != null ? poolObj : (poolObj = CreatePoolObject());

        /// <summary>
        /// Touches only idle pooled instances, the reflection cache and the holder, so objects
        /// still in use stay in the scene. In edit mode DestroyImmediate is needed because
        /// Object.Destroy may not be used outside play mode.
        /// </summary>
        static public void Cleanup()
        {
            UnloadAll();
            classInfoes.Clear();

            if(Application.isEditor && !Application.isPlaying)
                UnityEngine.Object.DestroyImmediate(poolObj);
            else
                UnityEngine.Object.Destroy(poolObj);
        }

        #region Spawn/Despawn/Instantiate

        /// <summary>
        /// A null parentPath puts the object at the scene root.
        /// </summary>
        static public GameObject Spawn(string prefabName, string parentPath = null, string instanceName = null, bool leavePosRotAsIs = false)
        {
            var parentTr = parentPath == null ? null : GameObjectEx.Find<Transform>(parentPath);
            return Spawn(prefabName, parentTr, instanceName, leavePosRotAsIs);
        }

        /// <summary>
        /// Returns null if the prefab can't be loaded. The result's active state copies the
        /// prefab's activeSelf, so a prefab saved inactive spawns inactive. OnSpawn reaches only
        /// components on the root object, and DontRequireReceiver keeps this quiet when none of
        /// them handle it.
        /// </summary>
        static public GameObject Spawn(string prefabName, Transform parentTr, string instanceName = null, bool leavePosRotAsIs = false)
        {
            Pool pool = GetOrCreatePool(prefabName);
            if (pool == null)
                return null;

            // A stored instance is reused when the pool has any; otherwise a new one is created
            // and tagged as pooled.
            var obj = pool.Instances.Count > 0 ? pool.Instances.RemoveLast() : CreateInstance(pool, true);

            Arrange(obj, parentTr, instanceName, leavePosRotAsIs);
            // Pooled instances are inactive up to here, so for them Arrange runs before they
            // become active.
            obj.SetActive(pool.Prefab.activeSelf);

            obj.SendMessage("OnSpawn", (SendMessageOptions.DontRequireReceiver));
            return obj;
        }

        static public GameObject Spawn(string prefabName, string parentPath, string instanceName, Vector3 pos)
        {
            var parentTr = parentPath == null ? null : GameObjectEx.Find<Transform>(parentPath);
            return Spawn(prefabName, parentTr, instanceName, pos, Quaternion.identity);
        }

        static public GameObject Spawn(string prefabName, Transform parentTr, string instanceName, Vector3 pos)
        {
            return Spawn(prefabName, parentTr, instanceName, pos, Quaternion.identity);
        }

        static public GameObject Spawn(string prefabName, string parentPath, string instanceName, Vector3 pos, Quaternion rot)
        {
            var parentTr = parentPath == null ? null : GameObjectEx.Find<Transform>(parentPath);
            return Spawn(prefabName, parentTr, instanceName, pos, rot);
        }

        /// <summary>
        /// Arrange is told to leave the transform alone, because pos and rot are then written as
        /// local values relative to parentTr, or as world values when there is no parent.
        /// </summary>
        static public GameObject Spawn(string prefabName, Transform parentTr, string instanceName, Vector3 pos, Quaternion rot)
        {
            var obj = Spawn(prefabName, parentTr, instanceName, true);
            if (obj == null)
                return null;

            var t = obj.transform;
            t.localPosition = pos;
            t.localRotation = rot;

            return obj;
        }

        static public void Despawn(GameObject obj, bool wash = true)
        {
            Despawn(obj.GetComponent<PrefabTag>(), wash);
        }

        /// <summary>
        /// Accepts a PrefabTag or any component on the tagged GameObject; the tag isn't searched
        /// for on parents. If the tag is missing, the object came from Instantiate, or its pool was
        /// unloaded, only an error is logged and the object is left as it is.
        /// </summary>
        static public void Despawn(Component comp, bool wash = true)
        {
            PrefabTag prefabTag;
            if ((prefabTag = comp as PrefabTag) == null)
                prefabTag = comp.GetComponent<PrefabTag>();
            if (prefabTag == null)
            {
                Debug.LogError($"PrefabPool.Despawn(): Can't find the PrefabTag: {comp.name}");
                return;
            }
            if (prefabTag.UsePool == false)
            {
                Debug.LogError($"PrefabPool.Despawn(): Created for not Pooled: {comp.name}");
                return;
            }

            Pool pool;
            if (pools.TryGetValue(prefabTag.PrefabName, out pool) == false || pool == null)
            {
                Debug.LogError($"PrefabPool.Despawn(): Can't find the pool for: {prefabTag.PrefabName}");
                return;
            }

            var tr = prefabTag.transform;
            // Clears references set during the last use across the whole hierarchy so they don't
            // carry over into the next Spawn.
            if (wash)
                WashReference(tr);
            var obj = prefabTag.gameObject;
            // OnDespawn is sent while the object is still under its current parent and in its
            // current active state.
            obj.SendMessage("OnDespawn", (SendMessageOptions.DontRequireReceiver));
            // Passing false keeps the local transform values. Because the holder is inactive, the
            // object also becomes inactive in the hierarchy.
            tr.SetParent(PoolObject.transform, false);
            // Sets activeSelf to false, which Spawn later replaces with the prefab's own value.
            obj.SetActive(false);
            // Each spawned object is meant to be despawned once per spawn; the list isn't checked
            // for an entry already present.
            pool.Instances.Add(obj);
        }

        /// <summary>
        /// Null entries, including destroyed Unity objects, are skipped. The list is cleared even
        /// when some entries failed to despawn.
        /// </summary>
        static public void DespawnAll<T>(List<T> list) where T : Component
        {
            for (int i = 0; i < list.Count; ++i)
            {
                var e = list[i];
                if (e != null)
                    Despawn(e.gameObject, true);
            }

            list.Clear();
        }

        static public void DespawnAll(List<GameObject> list)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                var e = list[i];
                if (e != null)
                    Despawn(e, true);
            }

            list.Clear();
        }

        /// <summary>
        /// Always builds a new copy tagged as not pooled. It doesn't adjust the active state or
        /// send OnSpawn, and Despawn refuses the result.
        /// </summary>
        static public GameObject Instantiate(string prefabName, string parentPath = null, string instanceName = null, bool leavePosRotAsIs = false)
        {
            var parentTr = parentPath == null ? null : GameObjectEx.Find<Transform>(parentPath);
            return Instantiate(prefabName, parentTr, instanceName, leavePosRotAsIs);
        }

        static public GameObject Instantiate(string prefabName, Transform parentTr, string instanceName = null, bool leavePosRotAsIs = false)
        {
            var pool = GetOrCreatePool(prefabName);

            if (pool == null)
                return null;

            GameObject obj = CreateInstance(pool, false);
            Arrange(obj, parentTr, instanceName, leavePosRotAsIs);
            return obj;
        }

        static public GameObject Instantiate(string prefabName, string parentPath, string instanceName, Vector3 pos)
        {
            var parentTr = parentPath == null ? null : GameObjectEx.Find<Transform>(parentPath);
            return Instantiate(prefabName, parentTr, instanceName, pos, Quaternion.identity);
        }

        static public GameObject Instantiate(string prefabName, Transform parentTr, string instanceName, Vector3 pos)
        {
            return Instantiate(prefabName, parentTr, instanceName, pos, Quaternion.identity);
        }

        static public GameObject Instantiate(string prefabName, string parentPath, string instanceName, Vector3 pos, Quaternion rot)
        {
            var parentTr = parentPath == null ? null : GameObjectEx.Find<Transform>(parentPath);
            return Instantiate(prefabName, parentTr, instanceName, pos, rot);
        }

        static public GameObject Instantiate(string prefabName, Transform parentTr, string instanceName, Vector3 pos, Quaternion rot)
        {
            GameObject obj = Instantiate(prefabName, parentTr, instanceName, true);
            if (obj == null)
                return null;

            var t = obj.transform;
            t.localPosition = pos;
            t.localRotation = rot;

            return obj;
        }

        #endregion

        #region Prepare/Unload

        /// <summary>
        /// Instances already stored count toward count, so with 3 stored and count 5 two are
        /// created, and a count at or below the stored number does nothing. New instances are left
        /// inactive at the scene root rather than under the holder.
        /// </summary>
        static public void Prepare(string prefabName, int count, bool leavePosRotAsIs = false)
        {
            Pool pool = GetOrCreatePool(prefabName);
            if (pool == null)
                return;

            while (pool.Instances.Count < count)
            {
                var obj = CreateInstance(pool, true);
                obj.SetActive(false);

                if (!leavePosRotAsIs)
                {
                    var tr = obj.transform;
                    // Zeroed here because at the root, local values are world values; otherwise
                    // the prefab's own position and rotation stay.
                    tr.localPosition = Vector3.zero;
                    tr.localRotation = Quaternion.identity;
                }

                pool.Instances.Add(obj);
            }
        }

        /// <summary>
        /// Counts only idle stored instances, not those in use, and gives 0 for a name that has no
        /// pool.
        /// </summary>
        static public int PoolCount(string name)
        {
            var pool = pools.GetOrDefault(name);
            if (pool == null)
                return 0;

            return pool.Instances.Count;
        }

        /// <summary>
        /// Destroys only idle instances. Objects currently spawned from this pool survive, and
        /// because the entry is removed, despawning them later logs an error.
        /// </summary>
        static public void Unload(string name)
        {
            Pool pool = pools.GetOrDefault(name);

            if (pool == null)
                return;

            for (int i = 0; i < pool.Instances.Count; ++i)
            {
                UnityEngine.Object.Destroy(pool.Instances[i]);
            }

            pool.Instances.Clear();
            pools.Remove(name);
        }

        /// <summary>
        /// Same as Unload for every pool, with the same effect on objects still in use.
        /// </summary>
        static public void UnloadAll()
        {
            foreach (KeyValuePair<string, Pool> pair in pools)
            {
                Pool pool = pair.Value;
                for (int i = 0; i < pool.Instances.Count; ++i)
                {
                    UnityEngine.Object.Destroy(pool.Instances[i]);
                }

                pool.Instances.Clear();
            }

            pools.Clear();
        }

        #endregion

        #region Tools

        /// <summary>
        /// Creates the holder if needed; the flag only changes whether it appears in the Hierarchy
        /// window.
        /// </summary>
        static public void ShowPoolObject(bool value)
        {
            var obj = PoolObject;
            obj.hideFlags = value ? HideFlags.None : HideFlags.HideInHierarchy;
        }

        #endregion

        #region Injection

        // Inject prefabs specified by [Prefab] attribute.
        static public void Inject(object obj)
        {
            // The runtime type is used, so a subclass gets its own cache entry that also covers
            // base-class members. Both dictionaries are cleared afterwards: members sharing a
            // RawName share one object within this call, but the next call creates fresh objects.
            Type type = obj.GetType();
            var classInfo = classInfoes.GetOrDefault(type) ?? CreateClassInfo(type);

            for (int i = 0; i < classInfo.PrefabInfoes.Count; ++i)
            {
                InjectMember(obj, classInfo.PrefabInfoes[i]);
            }

            instantiatedPrefabs.Clear();
            spawnedPrefabs.Clear();
        }
        
        /// <summary>
        /// Needs an earlier Inject for the same runtime type. UninjectMember sets each member to
        /// null and collects its root object into the two dictionaries, which are then emptied by
        /// destroying or despawning.
        /// </summary>
        static public void Uninject(object obj)
        {
            Type type = obj.GetType();

            ClassInfo classInfo = classInfoes.GetOrDefault(type);
            if(classInfo==null)
            {
                Debug.LogError($"PrefabPool.Uninject(): This type have never created: {type.Name}");
                return;
            }

            for (int i = 0; i < classInfo.PrefabInfoes.Count; ++i)
            {
                UninjectMember(obj, classInfo.PrefabInfoes[i]);
            }

            // Destroy all non-pooled prefabs created by injection.
            if (0 < instantiatedPrefabs.Count)
            {
                foreach (KeyValuePair<string, GameObject> pair in instantiatedPrefabs)
                {
                    var prefab = pair.Value;
                    UnityEngine.Object.Destroy(prefab);
                }

                instantiatedPrefabs.Clear();
            }

            // Despawn all prefabs which are spawned by injection.
            if (0 < spawnedPrefabs.Count)
            {
                foreach (KeyValuePair<string, GameObject> pair in spawnedPrefabs)
                {
                    var prefab = pair.Value;
                    // Uses the default wash, so references on the object are cleared before it is
                    // pooled.
                    Despawn(prefab);
                }

                spawnedPrefabs.Clear();
            }
        }

        // Get original(not instance) prefab for setting on editor.
        static public GameObject GetOriginal(Component comp)
        {
            return GetOriginal(comp.gameObject);
        }

        /// <summary>
        /// The tag must be on obj itself. Returns the loaded prefab asset, not an instance, and
        /// only while its pool is still loaded.
        /// </summary>
        static public GameObject GetOriginal(GameObject obj)
        {
            var prefabTag = obj.GetComponent<PrefabTag>();
            if (prefabTag == null)
            {
                Debug.LogError($"PrefabPool.GetOriginal(): Can't find the PrefabTag: {obj.transform.GetFullName()}");
                return null;
            }

            return GetOriginal(prefabTag.PrefabName);
        }

        static public GameObject GetOriginal(string prefabName)
        {
            Pool pool = pools.GetOrDefault(prefabName);

            if (pool == null)
            {
                Debug.LogError($"PrefabPool.GetOriginal(): Can't find the pool: {prefabName}");
                return null;
            }

            return pool.Prefab;
        }

        #endregion

        #region Instantiation

        /// <summary>
        /// The holder is inactive, so any object parented under it is inactive in the hierarchy
        /// whatever its own flag says.
        /// </summary>
        static private GameObject CreatePoolObject()
        {
            GameObject obj = new GameObject("PrefabPool");

            obj.SetActive(false);

            obj.hideFlags = HideFlags.HideInHierarchy;

            return obj;
        }

        /// <summary>
        /// A failed load isn't remembered, so each later call with the same bad name tries
        /// Resources.Load again and logs again.
        /// </summary>
        static private Pool GetOrCreatePool(string name)
        {
            // Avoid muitiple loading
            Pool pool = pools.GetOrDefault(name);

            if (pool != null)
                return pool;

            // Resources.Load takes a path relative to a Resources folder, without file extension.
            GameObject prefab = Resources.Load<GameObject>(name);

            if (prefab == null)
            {
                Debug.LogError($"PrefabPool.GetOrCreatePool(): No such Prefab: {name}");
                return null;
            }

            pool = new Pool();
            pool.Name = name;
            pool.Prefab = prefab;
            pools.Add(pool.Name, pool);
            return pool;
        }

        // For Spawn(), Instantiate()
        static private GameObject CreateInstance(Pool pool, bool usePool)
        {
            // The clone is created at the scene root with Unity's default clone name.
            GameObject obj = UnityEngine.Object.Instantiate(pool.Prefab);

            // If the prefab already carries a PrefabTag, its values are overwritten for this copy.
            var tag = obj.GetOrAddComponent<PrefabTag>();
            tag.PrefabName = pool.Name;
            tag.UsePool = usePool;

            return obj;
        }

        [AssertionMethod]
        [Conditional("SUF_DEBUG")]
        static private void DebugCheckDuplication(List<GameObject> pool, GameObject gameObj)
        {
            if (pool.Contains(gameObj))
                throw new Exception($"Same object despawned again: {gameObj.transform.GetFullName()}");
        }

        /// <summary>
        /// Keeps local values when reparenting, and a null parentTr moves the object to the scene
        /// root. A null instanceName keeps the current name, which for a reused instance may be one
        /// set during an earlier use. Scale is never changed.
        /// </summary>
        static private void Arrange(GameObject obj, Transform parentTr, string instanceName, bool leavePosRotAsIs)
        {
            var tr = obj.transform;
            tr.SetParent(parentTr, false);

            if (instanceName != null)
            {
                obj.name = instanceName;
            }

            if (leavePosRotAsIs)
                return;

            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Recurses depth-first through every descendant.
        /// </summary>
        static private void WashReference(Transform tr)
        {
            UnityAssistant.SetReceiver(tr, null);

            TagComponent tag = tr.GetComponent<TagComponent>();
            if (tag != null)
                tag.Tag = null;

            for (int i = 0; i < tr.childCount; ++i)
                WashReference(tr.GetChild(i));
        }

        static private void Revert(Transform tr, GameObject prefab)
        {
            {
                Renderer toSet = tr.GetComponent<Renderer>(), shared = prefab.GetComponent<Renderer>();
                if (toSet != null && shared != null)
                    toSet.sharedMaterial = shared.sharedMaterial;
            }

            for (int i = 0; i < tr.childCount; ++i)
                Revert(tr.GetChild(i), prefab);
        }
        #endregion

        #region Prefab Injection

        /// <summary>
        /// The entry is registered before scanning. The walk goes from the runtime type up to
        /// object with DeclaredOnly, so each level is scanned once and private members of base
        /// classes are also found; derived members come before base ones in the list.
        /// </summary>
        static private ClassInfo CreateClassInfo(Type type)
        {
            ClassInfo classInfo = new ClassInfo();
            classInfo.Type = type;
            classInfoes.Add(classInfo.Type, classInfo);

            while (type != typeof(System.Object))
            {
                MemberInfo[] members = type.GetMembers(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetField | BindingFlags.SetProperty);
                for (int i = 0; i < members.Length; ++i)
                {
                    MemberInfo m = members[i];
                    if(m.IsDeclaredOn(type)==false)
                        continue;

                    ProcessPrefabAttribute(classInfo, m);
                }

                type = type.BaseType;
            }

            return classInfo;
        }

        /// <summary>
        /// Members without the attribute are skipped; attributes on overridden base members aren't
        /// inherited here.
        /// </summary>
        static private void ProcessPrefabAttribute(ClassInfo classInfo, MemberInfo m)
        {
            PrefabAttribute attr = m.GetAttribute<PrefabAttribute>(false);
            if (attr == null)
                return;

            PrefabInfo info = new PrefabInfo();
            info.MemberInfo = m;
            info.PropertyInfo = m as PropertyInfo;
            info.FieldInfo = m as FieldInfo;
            info.UsePool = attr.UsePool;
            info.RawName = attr.PrefabName;
            info.ParentPath = attr.ParentPath;
            info.InstanceName = attr.InstanceName;
            info.ChildPath = attr.ChildPath;
            info.DoNotInitializeTransform = attr.DoNotInitializeTransform;

            ParseNamePart(info.RawName, out info.PrefabName, out info.Id);
            classInfo.PrefabInfoes.Add(info);
        }

        /// <summary>
        /// Splits at the last '#': "Ui/Button#ok" gives "Ui/Button" and "ok", "a#b#c" gives "a#b"
        /// and "c", "Ui/Button" gives an empty id, and "Ui/Button#" gives "Ui/Button" with an empty
        /// id and a warning.
        /// </summary>
        static private void ParseNamePart(string rawName, out string name, out string id)
        {
            int idx = rawName.LastIndexOf('#');
            if (idx == -1)
            {
                name = rawName;
                id = string.Empty;
                return;
            }

            name = rawName.Substring(0, idx);
            if (rawName.Length > idx + 1)
                id = rawName.Substring(idx + 1, rawName.Length - idx - 1);
            else
            {
                id = string.Empty;
                Debug.LogWarning($"PrefabPool.ParseNamePart(): No Id Part: {rawName}");
            }
        }

        /// <summary>
        /// Reuses an object already created for the same RawName in this Inject call; only
        /// successful results are remembered. DoNotInitializeTransform is passed as
        /// leavePosRotAsIs.
        /// </summary>
        static private GameObject CreatePrefab(PrefabInfo info)
        {
            GameObject prefab;

            if (info.UsePool)
            {
                prefab = spawnedPrefabs.GetOrDefault(info.RawName);
                if (prefab == null)
                {
                    prefab = Spawn(info.PrefabName, info.ParentPath, info.InstanceName, info.DoNotInitializeTransform);
                    if (prefab != null)
                        spawnedPrefabs.Add(info.RawName, prefab);
                }
            }
            else
            {
                prefab = instantiatedPrefabs.GetOrDefault(info.RawName);
                if (prefab == null)
                {
                    prefab = Instantiate(info.PrefabName, info.ParentPath, info.InstanceName, info.DoNotInitializeTransform);
                    if (prefab != null)
                        instantiatedPrefabs.Add(info.RawName, prefab);
                }
            }

            return prefab;
        }

        /// <summary>
        /// Walks upward, starting with the object itself, to the nearest transform carrying a
        /// PrefabTag, and returns null if none does. It is used to go from an injected child back
        /// to the object that was spawned or instantiated.
        /// </summary>
        static private GameObject FindPrefabRoot(GameObject gameObj)
        {
            for (Transform tr = gameObj.transform; tr != null;)
            {
                var prefabTag = tr.GetComponent<PrefabTag>();
                if (prefabTag != null)
                    return tr.gameObject;

                tr = tr.parent;
            }

            return null;
        }

        /// <summary>
        /// A GameObject member gets the object itself; any other member type gets a component of
        /// that type from the object's root GameObject, or from the ChildPath child when given, but
        /// not from its descendants. On each error the member is left unchanged, but the object
        /// already created stays in the per-call dictionary.
        /// </summary>
        static private void InjectMember(object obj, PrefabInfo info)
        {
            GameObject prefab = CreatePrefab(info);
            if (prefab == null)
            {
                Debug.LogError($"PrefabPool.InjectMember(): Can't find the Prefab: {info.RawName}");
                return;
            }

            if (!info.ChildPath.IsNullOrEmpty())
            {
                prefab = prefab.FindChild(info.ChildPath);
                if (prefab == null)
                {
                    Debug.LogError($"PrefabPool.InjectMember(): Can't find the Child: {info.RawName} / {info.ChildPath}");
                    return;
                }
            }

            if (info.PropertyInfo != null)
            {
                if (info.PropertyInfo.PropertyType == typeof(GameObject))
                {
                    info.PropertyInfo.SetValue(obj, prefab, null);
                    return;
                }
                else
                {
                    var comp = prefab.GetComponent(info.PropertyInfo.PropertyType);
                    if (comp == null)
                    {
                        Debug.LogError($"PrefabPool.InjectMember(): Can't find the Component: {info.PropertyInfo.DumpString()} / {info.RawName}");
                        return;
                    }

                    info.PropertyInfo.SetValue(obj, comp, null);
                    return;
                }
            }
            else if (info.FieldInfo != null)
            {
                if (info.FieldInfo.FieldType == typeof(GameObject))
                {
                    info.FieldInfo.SetValue(obj, prefab);
                    return;
                }
                else
                {
                    var comp = prefab.GetComponent(info.FieldInfo.FieldType);
                    if (comp == null)
                    {
                        Debug.LogError($"PrefabPool.InjectMember(): Can't find the Component: {info.FieldInfo.DumpString()} / {info.RawName}");
                        return;
                    }

                    info.FieldInfo.SetValue(obj, comp);
                    return;
                }
            }

            // Reached only when the member is neither a property nor a field.
            Debug.LogError($"PrefabPool.InjectMember(): FAIL: {info.MemberInfo.DumpString()}");
        }

        /// <summary>
        /// Reads the member, sets it to null, and turns its value back into a GameObject, so a
        /// component value gives its gameObject.
        /// </summary>
        static private void UninjectMember(object obj, PrefabInfo info)
        {
            GameObject prefab;

            if (info.PropertyInfo != null)
            {
                if (info.PropertyInfo.PropertyType == typeof(GameObject))
                {
                    prefab = info.PropertyInfo.GetValue(obj, null) as GameObject;
                }
                else
                {
                    var comp = info.PropertyInfo.GetValue(obj, null) as Component;
                    if (comp != null)
                        prefab = comp.gameObject;
                    else
                        prefab = null;
                }

                info.PropertyInfo.SetValue(obj, null, null);
            }
            else if (info.FieldInfo != null)
            {
                if (info.FieldInfo.FieldType == typeof(GameObject))
                {
                    prefab = info.FieldInfo.GetValue(obj) as GameObject;
                }
                else
                {
                    var comp = info.FieldInfo.GetValue(obj) as Component;
                    if (comp != null)
                        prefab = comp.gameObject;
                    else
                        prefab = null;
                }

                info.FieldInfo.SetValue(obj, null);
            }
            else
            {
                Debug.LogError($"PrefabPool.InjectMember(): FAIL: {info.MemberInfo.DumpString()}");
                return;
            }

            // A member that is already null adds nothing to collect, so its object isn't released
            // by Uninject.
            if (prefab == null)
            {
                Debug.LogError($"PrefabPool.UninjectMember(): Injected member should not be set to null: {info.MemberInfo.DumpString()}");
                return;
            }
            // A ChildPath value points inside the created object, so the walk goes back up to the
            // tagged root so that the whole object is released.
            if (!info.ChildPath.IsNullOrEmpty())
                prefab = FindPrefabRoot(prefab);

            // Don't add duplicated spawn here
            if (info.UsePool)
                DictionaryExtMethod.TryAdd(spawnedPrefabs, info.RawName, prefab);
            else
                DictionaryExtMethod.TryAdd(instantiatedPrefabs, info.RawName, prefab);
        }
        #endregion
    }
}
