/*
 * Keeps three separate caches of Unity materials, all in static dictionaries shared by every
 * caller. The first is path-managed copies of Resources materials, one per path and state string.
 * The second is managed copies of caller-supplied materials, one per source and state. The third
 * is reusable pools of spawned instances keyed by Resources path or by shader. Spawn hands out an
 * instance and records where it came from, so that Despawn can return it to the right pool. Unload
 * destroys idle pooled instances, and Cleanup tears everything down, logging any spawned material
 * never despawned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Melvezo
{
    public class MaterialEx
    {
        /// <summary>
        /// One source material plus its per-state copies, keyed by the state string; the empty
        /// string is the default state.
        /// </summary>
        private class StateMaterial
        {
            public Material Original = default(Material);
            public Dictionary<string, Material> StateToMaterials = new Dictionary<string, Material>();
        }

        /// <summary>
        /// An idle-instance pool: either Path and Original are set (path pools) or Shader is set
        /// (shader pools), never both.
        /// </summary>
        private class Pool
        {
            public string Path = null;
            public Shader Shader = null;
            public Material Original = default(Material);
            public List<Material> Instances = new List<Material>();
        }

        /// <summary>
        /// Cache for LoadPathManaged; Original here is the loaded Resources asset, which this class
        /// never destroys.
        /// </summary>
        private static Dictionary<string, StateMaterial> pathToMaterial = new Dictionary<string, StateMaterial>();
        /// <summary>
        /// Cache for CreateManagedCopy, keyed by the caller's source material.
        /// </summary>
        private static Dictionary<Material, StateMaterial> originalToMaterial = new Dictionary<Material, StateMaterial>();
        /// <summary>
        /// Reverse index from each managed copy to its entry, so a copy passed back in resolves to
        /// the same family instead of starting a new one.
        /// </summary>
        private static Dictionary<Material, StateMaterial> copyToMaterial = new Dictionary<Material, StateMaterial>();
        private static Dictionary<string, Pool> pathToPool = new Dictionary<string, Pool>();
        private static Dictionary<Shader, Pool> shaderToPool = new Dictionary<Shader, Pool>();
        /// <summary>
        /// Tracks materials currently spawned from a path pool; an entry exists only between Spawn
        /// and Despawn.
        /// </summary>
        private static Dictionary<Material, string> matToPath = new Dictionary<Material, string>();
        private static Dictionary<Material, Shader> matToShader = new Dictionary<Material, Shader>();

        /// <summary>
        /// Returns a fresh clone that no dictionary tracks, so the caller owns it and must destroy
        /// it; null when the resource is missing.
        /// </summary>
        public static Material Instantiate(string path)
        {
            Material source = Resources.Load<Material>(path);
            if (source == null)
            {
                return null;
            }
            return MonoBehaviour.Instantiate(source);
        }

        /// <summary>
        /// Repeated calls with the same path and state return the same instance, e.g. ("a") twice
        /// gives one material, while ("a", "red") gives a second copy of the same original.
        /// </summary>
        public static Material LoadPathManaged(string path, string state = "")
        {
            // if first
            StateMaterial stateMaterial = pathToMaterial.GetOrDefault(path);
            if(stateMaterial == null)
            {
                Material mat = Resources.Load<Material>(path);
                if (mat == null)
                {
                    Debug.LogError("MaterialEx.LoadPathManaged(): No such material: " + path);
                    return null;
                }

                stateMaterial = new StateMaterial();
                stateMaterial.Original = mat;
                pathToMaterial.Add(path, stateMaterial);
            }

            // The copy is made from the loaded asset, never handed out directly, so edits to the
            // result do not touch the shared asset.
            Material outMat = stateMaterial.StateToMaterials.GetOrDefault(state);
            // if not exist
            if(outMat == null)
            {
                outMat = new Material(stateMaterial.Original);
                stateMaterial.StateToMaterials.Add(state, outMat);
            }

            return outMat;
        }

        /// <summary>
        /// Destroys only the copy for one state; the path entry and its Original stay, so a later
        /// load makes a new copy without reloading the resource.
        /// </summary>
        public static bool UnloadPathManaged(string path, string state = "")
        {
            StateMaterial stateMaterial = pathToMaterial.GetOrDefault(path);
            if (stateMaterial == null)
            {
                return false;
            }

            Material mat = stateMaterial.StateToMaterials.GetOrDefault(state);
            if (mat != null)
            {
                UnityEngine.Object.Destroy(mat);
                stateMaterial.StateToMaterials.Remove(state);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike UnloadPathManaged, this also drops the path entry, so the next LoadPathManaged
        /// calls Resources.Load again.
        /// </summary>
        public static bool UnloadPathManagedAllState(string path)
        {
            StateMaterial stateMaterial = pathToMaterial.GetOrDefault(path);
            if (stateMaterial == null)
            {
                return false;
            }

            foreach (KeyValuePair<string, Material> kv in stateMaterial.StateToMaterials)
            {
                UnityEngine.Object.Destroy(kv.Value);
            }
            stateMaterial.StateToMaterials.Clear();
            pathToMaterial.Remove(path);

            return true;
        }
        
        public static void UnloadPathManagedAll()
        {
            foreach (KeyValuePair<string, StateMaterial> kvMat in pathToMaterial)
            {
                foreach (KeyValuePair<string, Material> kvState in kvMat.Value.StateToMaterials)
                {
                    UnityEngine.Object.Destroy(kvState.Value);
                }
                kvMat.Value.StateToMaterials.Clear();
                // Only the reference is cleared; the Resources asset itself is not destroyed.
                kvMat.Value.Original = null;
            }
            pathToMaterial.Clear();
        }

        /// <summary>
        /// Unlike LoadPathManaged, the key is material identity, so two different source objects
        /// with equal content get separate copy families.
        /// </summary>
        public static Material CreateManagedCopy(Material inputMat, string state = "")
        {
            // 복사본으로 CreateManagedCopy() 방식 호출 시 Original로 호출
            StateMaterial orStateMaterial = copyToMaterial.GetOrDefault(inputMat);
            if (orStateMaterial != null)
                return CreateManagedCopy(orStateMaterial.Original, state);

            StateMaterial stateMaterial = originalToMaterial.GetOrDefault(inputMat);
            // if first
            if(stateMaterial == null)
            {
                stateMaterial = new StateMaterial();
                stateMaterial.Original = inputMat;
                originalToMaterial.Add(inputMat, stateMaterial);
            }

            Material outMat = stateMaterial.StateToMaterials.GetOrDefault(state);
            // if not exist
            if(outMat == null)
            {
                outMat = new Material(stateMaterial.Original);
                stateMaterial.StateToMaterials.Add(state, outMat);
                // Registering the copy lets RemoveManagedCopyAll and SafeDespawn recognise it
                // later.
                copyToMaterial.Add(outMat, stateMaterial);
            }

            return outMat;
        }

        /// <summary>
        /// Accepts either a source or one of its copies, and destroys every copy in the family but
        /// not the source, which stays with the caller.
        /// </summary>
        public static bool RemoveManagedCopyAll(Material inputMat)
        {
            StateMaterial copyStateMaterial = copyToMaterial.GetOrDefault(inputMat);
            if(copyStateMaterial != null)
                return RemoveManagedCopyAll(copyStateMaterial.Original);

            StateMaterial stateMaterial = originalToMaterial.GetOrDefault(inputMat);
            if (stateMaterial == null)
            {
                return false;
            }

            foreach (KeyValuePair<string, Material> kv in stateMaterial.StateToMaterials)
            {
                // Each copy leaves the reverse index before it is destroyed, so no destroyed
                // object stays registered.
                copyToMaterial.Remove(kv.Value);
                UnityEngine.Object.Destroy(kv.Value);
            }
            stateMaterial.StateToMaterials.Clear();
            stateMaterial.Original = null;
            originalToMaterial.Remove(inputMat);

            return true;
        }

        public static void RemoveManagedCopyAll()
        {
            foreach (KeyValuePair<Material, StateMaterial> kv in originalToMaterial)
            {
                kv.Value.Original = null;
                foreach (KeyValuePair<string, Material> kv2 in kv.Value.StateToMaterials)
                {
                    UnityEngine.Object.Destroy(kv2.Value);
                }
                kv.Value.StateToMaterials.Clear();
            }
            originalToMaterial.Clear();
            copyToMaterial.Clear();
        }

        /// <summary>
        /// A path whose resource is missing creates no pool, so every later Spawn for it retries
        /// the load, logs, and returns null.
        /// </summary>
        public static Material Spawn(string path)
        {
            Pool pool = pathToPool.GetOrDefault(path) ?? CreatePool(path);
            if (pool == null)
            {
                return null;
            }

            Material mat;
            if (pool.Instances.Count > 0)
            {
                mat = pool.Instances.RemoveLast();
                // A reused instance may have been edited while it was spawned, so its properties
                // are reset from the Original before it is handed out again.
                mat.CopyPropertiesFromMaterial(pool.Original);
            }
            else
            {
                mat = new Material(pool.Original);
            }
            matToPath.Add(mat, path);

            return mat;
        }

        /// <summary>
        /// A shader pool is created on first use and never fails. A reused instance is returned as
        /// it was despawned, with no property reset.
        /// </summary>
        public static Material Spawn(Shader shader)
        {
            Pool pool = shaderToPool.GetOrDefault(shader) ?? CreatePool(shader);
            if (pool == null)
            {
                return null;
            }

            Material mat;
            if (pool.Instances.Count > 0)
            {
                mat = pool.Instances.RemoveLast();
            }
            else
            {
                mat = new Material(pool.Shader);
            }
            matToShader.Add(mat, shader);

            return mat;
        }

        /// <summary>
        /// Reports only materials currently out of a pool; managed copies and idle pooled instances
        /// give false.
        /// </summary>
        public static bool IsSpawned(Material mat)
        {
            return matToPath.GetOrDefault(mat) != null || matToShader.GetOrDefault(mat) != null;
        }

        /// <summary>
        /// The path pool is tried first, then the shader pool; a material in neither is only
        /// logged, not destroyed.
        /// </summary>
        public static void Despawn(Material mat)
        {
            if (DespawnIfSpawnedByPath(mat))
            {
                return;
            }
            if(DespawnIfSpawnedByShader(mat))
            {
                return;
            }
            Debug.LogError("MaterialEx.Despawn(): Not pooled instance: " + mat.name);
        }

        /// <summary>
        /// Same as Despawn, but a material owned by one of the managed caches is left untouched.
        /// Any other unknown material is destroyed instead of logged.
        /// </summary>
        public static void SafeDespawn(Material mat)
        {
            if (DespawnIfSpawnedByPath(mat))
            {
                return;
            }
            if (DespawnIfSpawnedByShader(mat))
            {
                return;
            }
            if (originalToMaterial.GetOrDefault(mat) != null)
            {
                return;
            }
            if (copyToMaterial.GetOrDefault(mat) != null)
            {
                return;
            }
            // Path-managed copies have no reverse index, so every path entry's states are scanned
            // linearly.
            if (pathToMaterial.Values.Any(s => s.StateToMaterials.ContainsValue(mat)))
            {
                return;
            }
            UnityEngine.Object.Destroy(mat);
        }

        /// <summary>
        /// Only idle instances are destroyed. Spawned ones stay tracked, and the pool with its
        /// Original stays, so Spawn keeps working without a reload.
        /// </summary>
        public static void Unload(string path)
        {
            Pool pool = pathToPool.GetOrDefault(path);
            if(pool == null)
            {
                return;
            }

            for(int i=0; i<pool.Instances.Count; ++i)
            {
                UnityEngine.Object.Destroy(pool.Instances[i]);
            }
            pool.Instances.Clear();
        }

        public static void Unload(Shader shader)
        {
            Pool pool = shaderToPool.GetOrDefault(shader);
            if (pool == null)
            {
                return;
            }

            for (int i = 0; i < pool.Instances.Count; ++i)
            {
                UnityEngine.Object.Destroy(pool.Instances[i]);
            }
            pool.Instances.Clear();
        }

        /// <summary>
        /// Empties every pool but keeps the pools and path Originals; Cleanup removes those.
        /// </summary>
        public static void UnloadAll()
        {
            foreach(KeyValuePair<string, Pool> kv in pathToPool)
            {
                Unload(kv.Key);
            }
            foreach (KeyValuePair<Shader, Pool> kv in shaderToPool)
            {
                Unload(kv.Key);
            }
        }
        
        /// <summary>
        /// Order matters: managed caches go first, and leftover spawns are reported before their
        /// trackers are cleared. The idle pooled instances go before the dictionaries holding their
        /// pools are cleared.
        /// </summary>
        public static void Cleanup()
        {
            UnloadPathManagedAll();
            RemoveManagedCopyAll();
            // Spawned materials still outstanding are only reported and forgotten, not destroyed;
            // a later Despawn of one logs it as not pooled.
            foreach (KeyValuePair<Material, string> kv in matToPath)
            {
                // only error
                Debug.LogError("MaterialEx.Cleanup(): Material(from Path) is not despawned: " + kv.Key.name + " / " + kv.Value);
            }
            matToPath.Clear();
            foreach(KeyValuePair<Material, Shader> kv in matToShader)
            {
                // only error
                Debug.LogError("MaterialEx.Cleanup(): Material(from Shader) is not despawned: " + kv.Key.name + " / " + kv.Value.name);
            }
            matToShader.Clear();
            UnloadAll();
            // Path pools own their loaded Original, so it is destroyed here; shader pools have
            // none.
            foreach (KeyValuePair<string, Pool> kv in pathToPool)
            {
                // only destroy original
                UnityEngine.Object.Destroy(kv.Value.Original);
            }
            pathToPool.Clear();
            shaderToPool.Clear();
        }

        private static Pool CreatePool(string path)
        {
            Material mat = Resources.Load<Material>(path);
            if (mat == null)
            {
                Debug.LogError("MaterialEx.CreatePool(): No such material: " + path);
                return null;
            }

            Pool pool = new Pool();
            pool.Path = path;
            pool.Shader = null;
            pool.Original = mat;
            pathToPool.Add(path, pool);

            return pool;
        }

        /// <summary>
        /// Original stays null, so Spawn(shader) builds new instances from the shader alone.
        /// </summary>
        private static Pool CreatePool(Shader shader)
        {
            Pool pool = new Pool();
            pool.Path = null;
            pool.Shader = shader;
            pool.Original = null;
            shaderToPool.Add(shader, pool);

            return pool;
        }

        /// <summary>
        /// Returns true whenever the material was spawned by path, even if its pool is gone. In
        /// that case it is untracked and neither pooled nor destroyed.
        /// </summary>
        private static bool DespawnIfSpawnedByPath(Material mat)
        {
            string path = matToPath.GetOrDefault(mat);
            if (path == null)
            {
                return false;
            }
            else
            {
                // The material is removed from the spawned set before pooling, so despawning it
                // twice is caught as not spawned the second time.
                matToPath.Remove(mat);
            }

            Pool pool = pathToPool.GetOrDefault(path);
            if (pool != null)
            {
                pool.Instances.Add(mat);
            }
            else
            {
                Debug.LogError("MaterialEx.Despawn(): No such pool!!!: " + path);
            }

            return true;
        }

        /// <summary>
        /// Same flow as DespawnIfSpawnedByPath, using the shader maps.
        /// </summary>
        private static bool DespawnIfSpawnedByShader(Material mat)
        {
            Shader shader = matToShader.GetOrDefault(mat);
            if (shader == null)
            {
                return false;
            }
            else
            {
                matToShader.Remove(mat);
            }

            Pool pool = shaderToPool.GetOrDefault(shader);
            if(pool != null)
            {
                pool.Instances.Add(mat);
            }
            else
            {
                Debug.LogError("MaterialEx.Despawn(): No such pool!!!: " + shader.name);
            }

            return true;
        }
    }
}
