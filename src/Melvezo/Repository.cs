/*
 * Keeps a name-to-object registry of assigned Unity objects behind a static Singleton, with static
 * lookup and instantiation helpers that read its NameMap. During FirstAwake each repository
 * rebuilds NameMap from its Resources list, and a non-combining one becomes the Singleton. A
 * repository marked Combine instead appends its Resources to the Singleton in Awake, which
 * rebuilds the Singleton's map, and then destroys its own GameObject. Setting ArrangeNow rebuilds
 * the map on the next Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Melvezo
{
    [ExecuteInEditMode]
    [AddComponentMenu("SUF/Repository")]
    public partial class Repository : MonoBehaviour, IFirstAwake
    {

        /// <summary>
        /// Combine repositories report 3001 instead of 3000, so the two kinds are ordered apart in
        /// the first-awake pass.
        /// </summary>
        int IFirstAwake.FirstAwakePriority { get { return 3000 + (Combine == false ? 0 : 1); } }

        void IFirstAwake.FirstAwake()
        {
            Arrange();

            if (Combine == true) return;

            // Change instance
            if (Singleton != null) { Debug.LogError("Repository: Repository component duplicated!!"); }
            // A second non-combining repository logs an error but still replaces the previous
            // Singleton.
            Singleton = this;
        }

        void Awake()
        {
            // 붙어있는 repositorty가 있다면 합쳐서 단일화 한다. 변수로 합치는걸 선택할 수 있다.
            if (Combine == false) return;

            // With no Singleton to merge into, the repository stays alive and keeps its own
            // resources; the warning is skipped while editing.
            if (Singleton == null)
            {
                if (ApplicationEx.IsEditingMode == false)
                    Debug.LogWarning("Repository.Awake(): Can't fine the Repository to combine: " + this.name);
                return;
            }

            // Names from both repositories end up in one map; a name present in both is reported
            // by AddName, and the one sorted first keeps it.
            Singleton.CombineFrom(rhs: this);
            GameObject.Destroy(this.gameObject);
        }

        void Update()
        {
            if (ArrangeNow == true) { ArrangeNow = false; Arrange(); }
        }

        void OnDestroy()
        {
            // Destroying a Combine repository, including one destroyed right after merging, leaves
            // the Singleton set.
            if (Combine == false) Singleton = null;
        }

        // ============================= CORE LIB =============================
        public static bool Contains(string name)
        {
            // Static lookups dereference Singleton directly, so they require a non-combining
            // repository to have run FirstAwake.
            return Singleton.NameMap.GetOrDefault(name) != null;
        }

        public static UnityEngine.Object Find(string name)
        {
            UnityEngine.Object ret = Singleton.NameMap.GetOrDefault(name);

            if (ret == null)
            {
                Debug.LogError("Repository.Find(): FAIL: " + name);
                return null;
            }

            return ret;
        }

        public static T Find<T>(string name) where T : class
        {
            var result = Singleton.NameMap.GetOrDefault(name);

            if (result == null) Debug.LogError("Repository.Find<T>(): FAIL: " + name);

            // A missing name is logged, but an object of the wrong type comes back as null without
            // a log.
            return result as T;
        }

        public static T FindComponentOf<T>(string name) where T : Component
        {
            GameObject gameObj = Singleton.NameMap.GetOrDefault(name) as GameObject;
            if (gameObj == null)
            {
                Debug.LogError("Repository.FindComponentOf<T>(): FAIL: " + name);
                return null;
            }

            // Only GameObject entries work here; any other object type under that name is reported
            // as a failure.
            return gameObj.GetComponent<T>();
        }

        public static GameObject Instantiate(string name)
        {
            GameObject gameObj = Find<GameObject>(name);
            if (gameObj == null)
            {
                Debug.LogError("Repository.Instantate(): Can't fine the name(" + name + ")");
                return null;
            }

            return GameObject.Instantiate(gameObj);
        }

        public static GameObject Instantiate(string name, Vector3 pos, Quaternion rot)
        {
            GameObject gameObj = Find<GameObject>(name);
            if (gameObj == null)
            {
                Debug.LogError("Repository.Instantate(): Can't fine the name(" + name + ")");
                return null;
            }

            return GameObject.Instantiate(gameObj, pos, rot);
        }

        public static void ReplacePrefabToInstance(string name, UnityEngine.Object obj)
        {
            Dictionary<string, UnityEngine.Object> nameMap = Singleton.NameMap;
            if (nameMap.ContainsKey(name) == false)
            {
                Debug.LogError("Repository.ReplacePrefabToInstance(): Can't fine the name(" + name + ")");
                return;
            }

            // Only names already registered can be overwritten, for example to put a live instance
            // in place of a prefab so later Find and Instantiate calls use it.
            nameMap[name] = obj;
        }

        void Arrange()
        {
            // Drops destroyed or unassigned entries, removes duplicate references, and sorts by
            // type name plus object name so the map is rebuilt in a stable order: a Material named
            // Red sorts before a Texture2D named Red, and that Material keeps the name.
            Resources.RemoveAll(r => r == null);

            Resources = Resources.Distinct().ToList();
            Resources.Sort((l, r) => String.CompareOrdinal(l.GetType().Name + l.name, r.GetType().Name + r.name));

            NameMap.Clear();

            for (int i = 0; i < Resources.Count; ++i)
            {
                var resource = Resources[i];
                AddName(resource);
            }
        }

        void CombineFrom(Repository rhs)
        {
            Resources.AddRange(rhs.Resources);
            Arrange();
        }

        bool AddName(UnityEngine.Object resource)
        {
            if (NameMap.ContainsKey(resource.name))
            {
                Debug.LogError("Repository: Resource.name(" + resource.name + ") is duplicated");
                return false;
            }

            NameMap.Add(resource.name, resource);

            // An ObjectList is registered itself and then each of its Objects recursively, so
            // nested lists flatten into one namespace; a list whose own name is a duplicate skips
            // its children too.
            ObjectList list = resource as ObjectList;
            if(list != null)
            {
                for (int i = 0; i < list.Objects.Count; ++i)
                {
                    var obj = list.Objects[i];
                    AddName(obj);
                }
            }

            return true;
        }
    }
}
