/*
 * Keeps one pool of reusable GameObject instances per bundle prefab name, so effects can be
 * spawned and despawned without cloning and destroying them each time. A pool is made on first use
 * by a blocking bundle load, or earlier by TryPrepare or PreparePoolAsync loading in the
 * background. Making a pool also loads the sound groups the prefab uses and records the active
 * state and local transform of a first clone. Spawn takes an idle instance or clones a new one,
 * tags it with PrefabTag and parents it. Despawn uses that tag to find the pool, sends OnDespawn,
 * can clear references, and parks the instance inactive under a hidden root, while Instantiate
 * hands out instances marked as not pooled, which Despawn refuses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using UnityEngine.Playables;
using IxmeZa;
using System.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using ZenviRen.Sound;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// 주로 반복되는 Clone/Destroy시 GC압박을 완화하기 위해 사용되도록 만들어짐.
    /// 메모리가 크게 이득이 되지도 않고 잘못 사용하면 코드가 꼬일 수 있으므로 이펙트 등 부가 오브젝트 외에는 권고하지 않음
    /// </summary>
    public static partial class EffectPrefabPool
    {
        private partial class Pool
        {
            /// <summary>
            /// Name is both the dictionary key and the PrefabName written into the PrefabTag of
            /// each instance.
            /// </summary>
            public string Name;
            /// <summary>
            /// InitActive, InitPosition and InitOrientation are read once, from the first clone
            /// CreatePoolInternal makes, and are reapplied to instances handed out so a reused
            /// object starts like a fresh clone.
            /// </summary>
            public bool InitActive;
            public Vector3 InitPosition;
            public Quaternion InitOrientation;
            /// <summary>
            /// The loaded asset itself; CreateInstance clones it and GetOriginal returns it.
            /// </summary>
            public GameObject Prefab;
            /// <summary>
            /// Holds idle instances only, inactive and parented under PoolObject; instances
            /// currently spawned are not tracked here, so Unload cannot reach them.
            /// </summary>
            public List<GameObject> Instances;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Pool()
            {
                Instances = new List<GameObject>();
            }
        }

        /// <summary>
        /// An entry stays after Unload, which only destroys its idle instances; only Cleanup
        /// removes entries, after which the next use loads the prefab again.
        /// </summary>
        static Dictionary<string, Pool> pools = new Dictionary<string, Pool>();
        /// <summary>
        /// Async loads started by TryPrepare that have not yet created their pool;
        /// PreparePoolInternal cancels an entry when a blocking request comes first, and Cleanup
        /// cancels unfinished ones.
        /// </summary>
        static Dictionary<string, Chore> loadings = new Dictionary<string, Chore>();
        /// <summary>
        /// Raised by TryPrepare only when it starts a new load, lowered by TryUnload; reaching zero
        /// triggers Unload, which removes the entry.
        /// </summary>
        static Dictionary<string, int> refCounts = new Dictionary<string, int>();
        static GameObject poolObj;
        static GameObject dummy;

        public static GameObject PoolObject
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Unity's overloaded == also reports a destroyed object as null, so a root that
                // has been destroyed is replaced rather than reused.
                if (poolObj == null)
                {
                    poolObj = CreatePoolRootObject();
                }

                return poolObj;
            }
        }

        /// <summary>
        /// 비활성 오브젝트 pool에 비활성화 상태로 넣기 위해 사용하는 더미
        /// </summary>
        public static GameObject Dummy
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Created lazily and hidden from the Hierarchy; PopFromPool briefly parents popped
                // instances under it.
                if (dummy == null)
                {
                    var obj = new GameObject();
                    obj.hideFlags = HideFlags.HideInHierarchy;
                    dummy = obj;
                }

                return dummy;
            }
        }

        // only async

        [MethodImpl(MethodImplOptions.NoInlining)]
        static IEnumerator PrepareAsyncFunc(string prefabName)
        {
            // The async load is wrapped so the coroutine can yield on it and then read
            // loaded.Value.
            var loaded = WaitFor.Return<GameObject>(IxmeZa.BundleResources.LoadAsync<GameObject>(prefabName));
            yield return loaded;

            // Sound groups are loaded only if no pool appeared during the yield, for example one
            // created meanwhile by a blocking PreparePoolInternal call.
            if (pools.ContainsKey(prefabName) == false)
            {
                yield return PrepareObjectSoundsAsync(loaded.Value);
            }

            var pool = pools.GetOrDefault(prefabName);

            // Rechecked after the sound yield because pools.Add in CreatePoolInternal throws on a
            // duplicate name. If loaded.Value is null, CreatePoolInternal logs and registers
            // nothing, but the loadings entry is still removed, so a later TryPrepare can start
            // again.
            if (pool == null)
            {
                CreatePoolInternal(prefabName, loaded.Value);
                loadings.Remove(prefabName);
            }
        }

        /// <summary>
        /// prefabName으로 주어진 프리팹을 비동기 로딩한다. 이미 pool이 만들어져있는 상태면 아무 일도 일어나지 않음
        /// </summary>
        /// <param name="prefabName"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void TryPrepare(string prefabName)
        {
            // Each guard returns without doing anything: the pool exists, a load is already
            // running, or the name is empty.
            if(pools.ContainsKey(prefabName))
            {
                return;
            }

            if(loadings.ContainsKey(prefabName))
            {
                return;
            }

            if(prefabName.IsNullOrEmpty())
            {
                return;
            }

            // Chore.Execute starts the coroutine; keeping the Chore lets PreparePoolInternal and
            // Cleanup cancel it.
            loadings.Add(prefabName, Chore.Execute(PrepareAsyncFunc(prefabName)));

            // The count rises only here, after a new load starts, so calls that hit the early
            // returns add nothing. Example: two TryPrepare calls for one name before its load ends
            // leave the count at 1, and a single TryUnload then unloads.
            refCounts.TryAdd(prefabName, 0);
            ++refCounts[prefabName];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void TryUnload(string prefabName)
        {
            // Works on a local copy: a stored 2 becomes 1 and is written back, while a stored 1
            // reaches 0 and Unload runs instead, removing the key. Names that TryPrepare never
            // counted are ignored.
            if(refCounts.TryGetValue(prefabName, out var newCount))
            {
                --newCount;

                if(newCount <= 0)
                {
                    Unload(prefabName);
                }
                else
                {
                    refCounts[prefabName] = newCount;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        static void OnApplicationPause(InitialExecution.Paused paused)
        {
            // On mobile a pause destroys all idle instances and sweeps unused assets through
            // UnloadAll; pools stay registered, so later spawns clone fresh instances from the
            // kept prefabs.
            if (UnityEngine.Application.isMobilePlatform)
            {
                if (paused.Pause)
                {
                    UnloadAll();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Register()
        {
            // Registered only on mobile, the same condition Unregister checks, so the two calls
            // stay paired.
            if (UnityEngine.Application.isMobilePlatform)
            {
                GameSystem.Dispatcher.RegisterHandler<InitialExecution.Paused>(OnApplicationPause);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void Unregister()
        {
            if (UnityEngine.Application.isMobilePlatform)
            {
                GameSystem.Dispatcher.UnregisterHandler<InitialExecution.Paused>(OnApplicationPause);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static GameObject SpawnInternal(string prefabName, Transform parentTr, string instanceName, bool initTransform)
        {
            // A missing pool is made with a blocking load; null comes back only when the prefab
            // can't be loaded as a GameObject.
            var pool = FindOrCreatePool(prefabName);

            if (pool == null)
            {
                return null;
            }

            // An idle instance is reused first; a new pooled clone is made only when none is left.
            var obj = PopFromPool(pool);
            obj = obj ?? CreateInstance(pool);

            // An FXHelper on the instance can substitute the parent, so the caller's parentTr is
            // only a request.
            var fxHelper = obj.GetComponent<IxmeZa.FXHelper>();
            if (fxHelper)
            {
                parentTr = fxHelper.GetParent(parentTr);
            }

            // Arrange parents with worldPositionStays false, so local values set afterwards are
            // relative to the final parent.
            Arrange(obj, parentTr, instanceName);
            obj.SetActive(pool.InitActive);

            // Only the overloads without a position pass true; the positional ones pass false and
            // set localPosition themselves. Rotation is always reset here and may then be
            // overwritten by the caller.
            if(initTransform)
            {
                obj.transform.localPosition = pool.InitPosition;
            }
            
            obj.transform.localRotation = pool.InitOrientation;

            return obj;
        }

        #region Spawn

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject Spawn(string prefabName, string parentPath = null, string instanceName = null)
        {
            // A null or empty path means no parent, so the instance ends up at the scene root.
            var parentTr = parentPath.IsNullOrEmpty() ? null : GameObjectEx.Find<Transform>(parentPath);

            return Spawn(prefabName, parentTr, instanceName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject Spawn(string prefabName, Transform parentTr, string instanceName = null)
        {
            return SpawnInternal(prefabName, parentTr, instanceName, true);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject Spawn(string prefabName, string parentPath, string instanceName, Vector3 pos)
        {
            var parentTr = parentPath.IsNullOrEmpty() ? null : GameObjectEx.Find<Transform>(parentPath);

            return Spawn(prefabName, parentTr, instanceName, pos, Quaternion.identity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject Spawn(string prefabName, Transform parentTr, string instanceName, Vector3 pos)
        {
            return Spawn(prefabName, parentTr, instanceName, pos, Quaternion.identity);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject Spawn(string prefabName, string parentPath, string instanceName, Vector3 pos, Quaternion rot)
        {
            var parentTr = parentPath.IsNullOrEmpty() ? null : GameObjectEx.Find<Transform>(parentPath);

            return Spawn(prefabName, parentTr, instanceName, pos, rot);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject Spawn(string prefabName, Transform parentTr, string instanceName, Vector3 pos, Quaternion rot)
        {
            // The initial position is skipped, and pos and rot become local values under the
            // parent SpawnInternal chose, which may be the FXHelper's rather than parentTr.
            var obj = SpawnInternal(prefabName, parentTr, instanceName, false);

            if (obj != null)
            {
                var objTr = obj.transform;
                objTr.localPosition = pos;
                objTr.localRotation = rot;
            }

            return obj;
        }

        #endregion


        #region Despawn

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void Despawn(GameObject obj, bool wash = true)
        {
            if (obj != null)
            {
                Despawn(obj.transform, wash);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void Despawn(Component comp, bool wash = true)
        {
            PrefabTag tag;

            // The component is used directly when it is the PrefabTag; otherwise the tag is looked
            // up on the same GameObject only.
            if (comp is PrefabTag pTag)
            {
                tag = pTag;
            }
            else
            {
                tag = comp.GetComponent<PrefabTag>();
            }

            if (tag == null)
            {
                Debug.LogError("PrefabPool.Despawn(): Can't find the PrefabTag: " + comp.name);
                return;
            }

            // Objects made by Instantiate carry UsePool false, so they are refused here rather
            // than returned to a pool.
            if (!tag.UsePool)
            {
                Debug.LogError("PrefabPool.Despawn(): Created for not Pooled: " + comp.name);
                return;
            }

            // Fails when Cleanup has dropped the pools since the instance was spawned; the
            // instance is then left where it is.
            var pool = FindPool(tag.PrefabName);

            if (pool == null)
            {
                Debug.LogError("PrefabPool.Despawn(): Can't find the pool for: " + tag.PrefabName);
                return;
            }

            var gameObj = tag.gameObject;

            // Only a warning: the message below is still sent, but Unity does not deliver
            // SendMessage to inactive objects, so OnDespawn handlers won't run.
            if(!gameObj.activeInHierarchy)
            {
                Debug.LogWarning("PrefabPool.Despawn(): Can't call OnDespawn in MonoBehaviour because it's deactivated: " + tag.PrefabName);
            }

            // Sent before washing and reparenting, so receivers still see their hierarchy and
            // references.
            gameObj.SendMessage("OnDespawn", SendMessageOptions.DontRequireReceiver);

            var tr = tag.transform;

            // Clears TagComponent tags and receivers across the whole subtree, so a reused
            // instance carries none of its last user's bindings.
            if (wash)
            {
                WashReference(tr);
            }

            // With worldPositionStays false the local values stay as they are; the inactive root
            // keeps the object out of the scene.
            tr.SetParent(PoolObject.transform, false);
            gameObj.SetActive(false);
            pool.Instances.Add(gameObj);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void DespawnAll<T>(List<T> list) where T : UnityEngine.Component
        {
            // Null or destroyed entries are skipped, each despawn washes references, and the list
            // is cleared either way.
            for (int i = 0; i < list.Count; i++)
            {
                var comp = list[i];

                if (comp != null)
                {
                    Despawn(comp.gameObject);
                }
            }

            list.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void DespawnAll(List<GameObject> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                var obj = list[i];

                if (obj != null)
                {
                    Despawn(obj);
                }
            }

            list.Clear();
        }

        #endregion


        #region Instantiate

        /// <summary>
        /// pool에서 가져오는데 부모 설정 과정에서 갱신이 안 일어나도록 한다(인스턴스는 살아나고 죽고 하는 게 아니라서 onDespawn과 PrefabTag 같은 추가 처리는 없도록 한다)
        /// </summary>
        /// <param name="prefabName"></param>
        /// <param name="parentTr"></param>
        /// <param name="instanceName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static GameObject InstantiateInternal(string prefabName, Transform parentTr, string instanceName)
        {
            // Instantiated objects still come from the idle list, but leave the pool for good
            // because they are marked as not pooled.
            var pool = FindOrCreatePool(prefabName);

            if (pool == null)
            {
                return null;
            }

            var obj = PopFromPool(pool);

            if (obj == null)
            {
                // A fresh clone is tagged with UsePool false and already has the prefab's local
                // transform, so no reset is needed.
                obj = CreateInstance(pool, false);
            }
            else
            {
                // A reused instance was created as pooled, so its tag is switched to not pooled
                // here. Its transform is reset to the recorded values because it may still hold
                // the pose from its last use.
                var prefabTag = obj.GetComponent<PrefabTag>();
                prefabTag.UsePool = false; // 사용 후 삭제

                var objTr = obj.transform;
                objTr.localPosition = pool.InitPosition;
                objTr.localRotation = pool.InitOrientation;
            }
            
            // Unlike SpawnInternal, this path applies no FXHelper parent override.
            Arrange(obj, parentTr, instanceName);
            obj.SetActive(pool.InitActive);

            return obj;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject Instantiate(string prefabName, string parentPath = null, string instanceName = null)
        {
            var parentTr = parentPath.IsNullOrEmpty() ? null : GameObjectEx.Find<Transform>(parentPath);

            return Instantiate(prefabName, parentTr, instanceName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject Instantiate(string prefabName, Transform parentTr, string instanceName = null)
        {
            return InstantiateInternal(prefabName, parentTr, instanceName);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject Instantiate(string prefabName, string parentPath, string instanceName, Vector3 pos)
        {
            var parentTr = parentPath.IsNullOrEmpty() ? null : GameObjectEx.Find<Transform>(parentPath);

            return Instantiate(prefabName, parentTr, instanceName, pos, Quaternion.identity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject Instantiate(string prefabName, Transform parentTr, string instanceName, Vector3 pos)
        {
            return Instantiate(prefabName, parentTr, instanceName, pos, Quaternion.identity);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject Instantiate(string prefabName, string parentPath, string instanceName, Vector3 pos, Quaternion rot)
        {
            var parentTr = parentPath.IsNullOrEmpty() ? null : GameObjectEx.Find<Transform>(parentPath);

            return Instantiate(prefabName, parentTr, instanceName, pos, rot);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject Instantiate(string prefabName, Transform parentTr, string instanceName, Vector3 pos, Quaternion rot)
        {
            var obj = InstantiateInternal(prefabName, parentTr, instanceName);

            if (obj != null)
            {
                var objTr = obj.transform;
                objTr.localPosition = pos;
                objTr.localRotation = rot;
            }

            return obj;
        }
        #endregion

        #region Spawn/Instantiate 후 자원 해제 타이밍에서 동작 가능한 매서드들

        /// <summary>
        /// 오브젝트를 미리 만들어 counts만큼 풀에 넣은 상태로 만들어둠
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void PreparePool(string prefabName, int count)
        {
            // A missing pool is made with the same blocking load that Spawn uses.
            var pool = FindOrCreatePool(prefabName);

            if (pool == null)
            {
                return;
            }

            // Counts idle instances only, including the one CreatePoolInternal adds. Example: a
            // new pool holds 1, so count 3 clones 2 more; count 0 or less, or an already fuller
            // pool, creates nothing and destroys nothing.
            while (pool.Instances.Count < count)
            {
                var obj = CreateInstance(pool);
                obj.transform.SetParent(PoolObject.transform, false);
                obj.SetActive(false);
                pool.Instances.Add(obj);
            }
        }

        /// <summary>
        /// PreparePool과 같은데 큰 프리팹을 비동기로 로딩해서 만드는 버전
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static IEnumerator PreparePoolAsyncInternal(string prefabName, int count, Action onLoaded)
        {
            var name = prefabName;
            var pool = pools.GetOrDefault(name);

            // An existing pool reports success at once and is not topped up to count, unlike
            // PreparePool.
            if (pool != null)
            {
                onLoaded?.Invoke();
                yield break;
            }

            var loading = WaitFor.Return<GameObject>(IxmeZa.BundleResources.LoadAsync<GameObject>(prefabName));
            yield return loading;

            var prefab = loading.Value;

            // onLoaded is not invoked on a failed load; only the warning marks the failure.
            if (prefab == null)
            {
                Debug.LogWarning("PrefabPool.PreparePool(): Can't make Prefab: " + prefabName);
                yield break;
            }

            yield return PrepareObjectSoundsAsync(prefab);

            // Rechecked after both yields because another path may have made the pool, and
            // pools.Add would throw on a duplicate name; a pool made that way is not filled to
            // count.
            pool = pools.GetOrDefault(name);

            if (pool == null)
            {
                // prefab is a non-null GameObject here, so CreatePoolInternal returns a pool.
                pool = CreatePoolInternal(name, prefab);

                while (pool.Instances.Count < count)
                {
                    var obj = CreateInstance(pool);
                    obj.transform.SetParent(PoolObject.transform, false);
                    obj.SetActive(false);
                    pool.Instances.Add(obj);
                }
            }

            onLoaded?.Invoke();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public IEnumerator PreparePoolAsync(string prefabName, int count, Action onLoaded = null)
        {
            // Nested yield, so the caller's coroutine resumes after preparation; this path touches
            // neither loadings nor refCounts, so TryPrepare and TryUnload do not see it.
            yield return PreparePoolAsyncInternal(prefabName, count, onLoaded);
        }

        /// <summary>
        /// 현재 캐싱된 오브젝트를  모두 파괴함. 복제되는 오브젝트가 이벤트 특화된 것도 있으므로 게임 내 주요 이벤트가 끝났을 때 호출해주는것을 추천함
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void Unload(string name, bool unloadUnusedAsset = false)
        {
            var pool = FindPool(name);

            if (pool == null)
            {
                return;
            }

            // Only idle instances are destroyed; the pool entry, its Prefab and initial values
            // remain, so later spawns clone again.
            for (int i = 0; i < pool.Instances.Count; i++)
            {
                UnityEngine.Object.Destroy(pool.Instances[i]);
            }

            // With the count removed, later TryUnload calls for this name do nothing.
            refCounts.Remove(name);
            pool.Instances.Clear();

            // UnloadUnusedAssets sweeps the whole project's unused assets, so it runs here only
            // when asked.
            if(unloadUnusedAsset)
            {
                UnityEngine.Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// 현재 캐싱된 오브젝트를  모두 파괴함. 복제되는 오브젝트가 이벤트 특화된 것도 있으므로 게임 내 주요 이벤트가 끝났을 때 호출해주는것을 추천함
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void UnloadAll()
        {
            // Unity defers Destroy to the end of the frame, so the objects disappear after this
            // returns, while the lists are cleared at once.
            foreach (var pair in pools)
            {
                var pool = pair.Value;

                for (int i = 0; i < pool.Instances.Count; i++)
                {
                    UnityEngine.Object.Destroy(pool.Instances[i]);
                }

                pool.Instances.Clear();
            }

            refCounts.Clear();

            // Unlike Unload, this always sweeps unused assets.
            UnityEngine.Resources.UnloadUnusedAssets();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void Cleanup()
        {
            UnloadAll();

            refCounts.Clear();

            // Dropping every pool forgets prefabs and initial values; the next use of any name
            // goes through a new bundle load.
            pools.Clear();

            // Unfinished async loads are cancelled so they can't create a pool after the reset;
            // finished entries are simply forgotten.
            foreach (var pair in loadings)
            {
                if (!pair.Value.IsDone)
                {
                    pair.Value.Cancel();
                }
            }

            loadings.Clear();

            // Destroy is not allowed in edit mode, so the editor outside play mode uses
            // DestroyImmediate.
            if(UnityEngine.Application.isEditor && !UnityEngine.Application.isPlaying)
            {
                UnityEngine.Object.DestroyImmediate(poolObj);
            }
            else
            {
                UnityEngine.Object.Destroy(poolObj);
            }

            // Reset so that PoolObject builds a new root on next access.
            poolObj = null;
        }
        #endregion

        #region GetOriginal
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject GetOriginal(Component comp)
        {
            return GetOriginal(comp.gameObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject GetOriginal(GameObject obj)
        {
            // Works for any instance made here, pooled or not, because CreateInstance always adds
            // the tag.
            var tag = obj.GetComponent<PrefabTag>();

            if (tag == null)
            {
                Debug.LogError("PrefabPool.GetOriginal(): Can't find the PrefabTag: " + obj.transform.GetFullName());
                return null;
            }

            return GetOriginal(tag.PrefabName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject GetOriginal(string prefabName)
        {
            // Returns the prefab asset, not an instance; a missing pool triggers the blocking
            // load, which also creates the pool with one idle instance.
            var pool = pools.GetOrDefault(prefabName);

            if (pool == null)
            {
                pool = PreparePoolInternal(prefabName);
            }

            if (pool == null)
            {
                Debug.LogError("PrefabPool.GetOriginal(): Can't find the pool: " + prefabName);
                return null;
            }

            return pool.Prefab;
        }
        #endregion

        #region Private

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Pool PreparePoolInternal(string name)
        {
            var pool = pools.GetOrDefault(name);

            if (pool != null)
            {
                return pool;
            }

            // A blocking request overtakes a pending TryPrepare load: the Chore is cancelled and
            // its entry removed, so PrepareAsyncFunc can't create a second pool.
            if(loadings.ContainsKey(name))
            {
                Debug.LogWarningFormat("{0} 프리팹을 풀에서 async 로드하다 시간 초과로 sync로드합니다.", name);
                loadings[name].Cancel();
                loadings.Remove(name);
            }

            GameObject loadedPrefab;

            {
                // Sounds are loaded synchronously too, so the pool is complete on return; a null
                // result loads no sounds and makes CreatePoolInternal log and return null.
                loadedPrefab = IxmeZa.BundleResources.Load<GameObject>(name);

                PrepareObjectSounds(loadedPrefab);
            }

            return CreatePoolInternal(name, loadedPrefab);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Pool CreatePoolInternal(string name, UnityEngine.Object loadedAsset)
        {
            var pool = new Pool();
            pool.Name = name;

            // The as-cast turns an asset of any other type into null, which is reported as a
            // failed load; the pool is then not registered, so the next request tries again.
            var prefab = loadedAsset as GameObject;
            pool.Prefab = prefab;

            if (pool.Prefab == null)
            {
                Debug.LogError("PrefabPool.PreparePool(): Can't make Prefab: " + name);
                return null;
            }

            // The first clone supplies the initial state and becomes the first idle instance, so a
            // new pool always holds one.
            var instance = CreateInstance(pool);
            pool.InitActive = instance.activeSelf;
            pool.InitPosition = instance.transform.localPosition;
            pool.InitOrientation = instance.transform.localRotation;

            instance.transform.SetParent(PoolObject.transform, false);
            instance.SetActive(false);
            pool.Instances.Add(instance);

            // Dictionary.Add throws if the name is already present, which is why the async paths
            // recheck pools before calling here.
            pools.Add(pool.Name, pool);

            return pool;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static GameObject PopFromPool(Pool pool)
        {
            // Takes entries with RemoveLast until a live one appears; destroyed objects compare
            // equal to null and are dropped on the way. An empty or all-destroyed list returns
            // null, and the caller clones.
            while (pool.Instances.Any())
            {
                var obj = pool.Instances.RemoveLast();

                if (obj != null)
                {
                    // Moves the object from the inactive root through the hidden Dummy to the
                    // scene root; SetParent's default keeps its world pose.
                    obj.transform.SetParent(Dummy.transform);

                    obj.transform.SetParent(null);

                    return obj;
                }
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static GameObject CreatePoolRootObject()
        {
            // The root is inactive, so every parked child is inactive in the hierarchy whatever
            // its own state, and it is hidden from the Hierarchy window.
            var poolObj = new GameObject("PrefabPoolRoot");
            poolObj.SetActive(false);
            poolObj.hideFlags = HideFlags.HideInHierarchy;

            // DontDestroyOnLoad is only valid in play mode, so outside it the root belongs to the
            // open scene.
            if (UnityEngine.Application.isPlaying)
            {
                UnityEngine.Object.DontDestroyOnLoad(poolObj);
            }

            return poolObj;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Pool FindOrCreatePool(string name)
        {
            var pool = pools.GetOrDefault(name);

            if (pool == null)
            {
                pool = PreparePoolInternal(name);
            }

            return pool;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Pool FindPool(string name)
        {
            return pools.GetOrDefault(name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static GameObject CreateInstance(Pool pool, bool usePool = true)
        {
            // Only the root object is checked for a PlayableDirector; when found, the helper is
            // initialised on each new clone.
            var newObj = GameObject.Instantiate(pool.Prefab);

            if (newObj.GetComponent<PlayableDirector>())
            {
                newObj.GetOrAddComponent<PlayableDirectorHelper>().Initialize();
            }
            
            // The tag links the instance to its pool by name; Despawn and GetOriginal rely on it.
            var tag = newObj.GetOrAddComponent<PrefabTag>();
            tag.PrefabName = pool.Name;
            tag.UsePool = usePool;

            return newObj;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [AssertionMethod]
        [System.Diagnostics.Conditional("SUF_DEBUG")]
        static void DebugCheckDuplication(List<GameObject> pool, GameObject gameObj)
        {
            // Throws when the object is already in the list; the Conditional attribute drops calls
            // unless SUF_DEBUG is defined.
            if (pool.Contains(gameObj))
            {
                throw new Exception("Same object despawned again: " + gameObj.transform.GetFullName());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Arrange(GameObject obj, Transform parentTr, string instanceName)
        {
            // An empty name keeps the object's current name.
            if (instanceName.IsNullOrEmpty() == false)
            {
                obj.name = instanceName;
            }

            // worldPositionStays false keeps local position and rotation, so the recorded or
            // caller values apply relative to the new parent; a null parent means the scene root.
            obj.transform.SetParent(parentTr, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void WashReference(Transform tr)
        {
            // Children are handled first, so every transform in the subtree, the root included,
            // loses its TagComponent tag and receiver.
            for(int i=0; i<tr.childCount; ++i)
            {
                WashReference(tr.GetChild(i));
            }

            var tagComponent = tr.GetComponent<TagComponent>();
            if(tagComponent != null)
            {
                tagComponent.Tag = null;
            }
            
            tr.SetReceiver(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<string> CollectObjectSounds(GameObject go)
        {
            var result = new List<string>();

            // slot machine, tower 프리팹이 null reference로 떨어짐.
            if (go == null)
                return result;

            // Names come from two places and are not deduplicated: each SoundInfo on the root
            // SoundTag, and Timeline entries in clips of the first PlayableDirector found.
            var soundTag = go.GetComponent<SoundTag>();

            if (soundTag != null)
            {
                foreach (var soundInfo in soundTag.SoundInfos)
                {
                    result.Add(soundInfo.SoundGroupName);
                }
            }

            // Only the first PlayableDirector is inspected; GetComponentInChildren also checks the
            // object itself.
            var playableDirector = go.GetComponentInChildren<PlayableDirector>();

            if (playableDirector == null)
                return result;

            var timelineAsset = playableDirector.playableAsset as UnityEngine.Timeline.TimelineAsset;

            if (timelineAsset == null)
                return result;

            // Only SoundPlayableTrack tracks with SoundPlayableClip clips contribute, and from
            // them only infos whose SType is Timeline.
            var outputTracks = timelineAsset.GetOutputTracks();

            foreach (var track in outputTracks)
            {
                var soundTrack = track as SoundPlayableTrack;

                if (soundTrack == null)
                    continue;

                foreach (var clip in soundTrack.GetClips())
                {
                    var soundPlayableClip = clip.asset as SoundPlayableClip;

                    if (soundPlayableClip == null)
                        continue;

                    foreach (var soundInfo in soundPlayableClip.template.SoundGroupInfo)
                    {
                        if (soundInfo.SType == SoundType.Timeline)
                            result.Add(soundInfo.SoundGroupName);
                    }
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void PrepareObjectSounds(GameObject go)
        {
            // With no sound groups found, a null prefab included, nothing is loaded.
            var soundGroupNames = CollectObjectSounds(go);

            if (soundGroupNames == null || soundGroupNames.Count == 0)
                return;

            var soundModule = GameSystem.FindModule<SoundModule>();
            var mvStateModule = GameSystem.FindModule<MVStateModule>();

            // The groups get the tag UsedInDuel when MVStateModule reports Duel, otherwise
            // UsedUrgently, and the tag goes to the sound module's load call.
            string groupTag = "UsedUrgently";

            var state = mvStateModule.CurrentState;

            if (state == MVStateModule.State.Duel)
                groupTag = "UsedInDuel";

            soundModule.LoadSoundGroups(groupTag, soundGroupNames.ToArray());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static IEnumerator PrepareObjectSoundsAsync(GameObject go)
        {
            // Same collection and tag choice as PrepareObjectSounds, but yields on the async load
            // so the calling coroutine waits for it.
            var soundGroupNames = CollectObjectSounds(go);

            if (soundGroupNames == null || soundGroupNames.Count == 0)
                yield break;

            var soundModule = GameSystem.FindModule<SoundModule>();
            var mvStateModule = GameSystem.FindModule<MVStateModule>();

            string groupTag = "UsedUrgently";

            var state = mvStateModule.CurrentState;

            if (state == MVStateModule.State.Duel)
                groupTag = "UsedInDuel";

            yield return soundModule.LoadSoundGroupsAsync(groupTag, soundGroupNames.ToArray());
        }
        #endregion
    }
}
