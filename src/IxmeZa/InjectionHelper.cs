/*
 * Creates the prefab instances named by attributes on an object's class and fills its fields and
 * properties with scene objects, then undoes both on request. Fill first instantiates or spawns
 * each prefab from PrefabAttribute into prefabInstances. It then resolves every member marked with
 * SceneObjectAttribute and records it in injectedMembers. Clear sets the recorded members back to
 * null and destroys or despawns the instances. The filled flag makes the two calls alternate, so
 * repeating either without the other does nothing.
 */
using UnityEngine;
using JetBrains.Annotations;
using System;
using System.Reflection;
using System.Collections.Generic;
using Melvezo;
using Object = UnityEngine.Object;
using ZenviRen;
using ZenviRen.Presentation;
using System.Runtime.CompilerServices;
using ZenviRen.UI;

namespace IxmeZa
{
    public partial class InjectionHelper
    {
        /// <summary>
        /// True between a completed Fill and the next Clear.
        /// </summary>
        private bool filled;
        // Saves what members are injected to remove them when clear
        private Dictionary<string, MemberInfo> injectedMembers = new Dictionary<string, MemberInfo>();

        // Enumerate the 'PrefabAttribute' on the object's type, and instantiate.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InjectPrefabInstance<T>(T obj)
        {
            var type = obj.GetType();

            var attributes = type.GetCustomAttributes(typeof(PrefabAttribute), true);
            
            foreach (PrefabAttribute attr in attributes)
            {
                var path = attr.PrefabPath;
                // Without an explicit name the prefab path is used with '/' replaced by '|', so
                // "UI/Popup" becomes "UI|Popup".
                var instanceName = attr.InstanceName.IsNullOrEmpty() ? attr.PrefabPath.Replace('/','|') : attr.InstanceName;
                var parent = attr.ParentPath.IsNullOrEmpty() ? null : GameObjectEx.Find(attr.ParentPath);

                // A live instance under the same name ends the whole loop, so later
                // PrefabAttributes on the type are not processed either.
                if (prefabInstances.ContainsKey(instanceName) && prefabInstances[instanceName] != null)
                {
                    Debug.LogErrorFormat("InjectionHelper: Not allowed same instance name({0}). ", instanceName); 
                    return;
                }

                GameObject instance = null;
                if (attr.UsePool)
                {
                    // The pool receives the attribute's own path, parent path and name, not the
                    // computed name or the parent looked up above.
                    instance = EffectPrefabPool.Spawn(attr.PrefabPath, attr.ParentPath, attr.InstanceName);
                }
                else
                {
                    var origin = BundleResources.Load<GameObject>(path);
                    // A null parent places the instance at the scene root.
                    instance = Object.Instantiate(origin, parent != null ? parent.transform : null);
                    instance.name = instanceName;
                }

                // GetComponentsInChildren without arguments skips inactive objects, so only active
                // assistants are refreshed.
                var assists = instance.GetComponentsInChildren<MVUIAssistant>();
                foreach (var assist in assists)
                {
                    assist.Refresh();
                }

                prefabInstances.Add(instanceName, instance);
            }
        }

        // Inject delayed scene object (object, field/property)
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InjectDelayedSceneObject(object obj, SceneObjectAttribute attr, MemberInfo info)
        {
            GameObject sceneObject = null;
            if (attr.IsLocalPath)
            {
                // A static member has no owner to start a local path from.
                if (obj == null) // can't use localPath for static property
                {
                    Debug.LogError("InjectionHelper: Static field can't use LocalPath: " + info.DumpString() + " / " + attr.Path);
                    return;
                }

                Component localref = obj as Component;

                if (localref == null)
                {
                    Debug.LogError("AssetInjector.InjectSceneObj(): Only component type can use LocalPath: " + info.DumpString() + " / " + attr.Path);
                    return;
                }

                // The path tokens, including the leading ".", are resolved from the owning
                // component's GameObject.
                sceneObject = localref.gameObject.FindChild((attr as SceneObjectAttribute).PathTokens);
            }
            else
            {
                sceneObject = GameObjectEx.Find(attr.PathTokens);
            }

            // On any lookup failure the error is logged and the member keeps its current value.
            if (sceneObject == null)
            {
                Debug.LogError("AssetInjector.InjectSceneObj(): Can't find the SceneObject: " + info.DumpString() + " / " + attr.Path);
                return;
            }

            // we can usually inject the object that has attached component instead of Component directly.

            Type targetComponentType = info.GetFieldOrPropertyType();

            // A member typed GameObject takes the found object itself; any other type is treated
            // as a component to fetch from that object.
            if (targetComponentType == typeof(GameObject))
            {
                info.SetValue(obj, sceneObject);
                return;
            }

            Component component = sceneObject.GetComponent(info.GetFieldOrPropertyType());
            if (component == null)
            {
                Debug.LogError("AssetInjector.InjectSceneObj(): Can't find the Component: " + info.DumpString() + " / " + attr.Path);
                return;
            }

            info.SetValue(obj, component);
        }

        // Enumerate the 'SceneObjectAttribute' in the object, and inject.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InjectMembers<T>(T obj)
        {
            var type = obj.GetType();

            // Only instance members are searched, and GetFields and GetProperties do not return
            // private members declared in base classes.
            var fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | 
                BindingFlags.FlattenHierarchy | BindingFlags.Instance | BindingFlags.SetField | BindingFlags.GetField);

            foreach (FieldInfo info in fields)
            {
                var attributes = info.GetCustomAttributes(typeof(SceneObjectAttribute), true);

                foreach (SceneObjectAttribute attr in attributes)
                {
                    InjectDelayedSceneObject(obj, attr, info);
                    // The member is recorded even when its injection failed, so Clear still nulls
                    // it; a second recorded member with the same name makes Add throw.
                    injectedMembers.Add(info.Name, info);
                }
            }

            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | 
                BindingFlags.FlattenHierarchy | BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.GetProperty);

            foreach (PropertyInfo info in properties)
            {
                var attributes = info.GetCustomAttributes(typeof(SceneObjectAttribute), true);

                foreach (SceneObjectAttribute attr in attributes)
                {
                    InjectDelayedSceneObject(obj, attr, info);
                    injectedMembers.Add(info.Name, info);
                }
            }
        }

        // Find the scene object and fill
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Fill<T>(T obj)
        {
            // A second Fill before Clear is ignored, so instances are not created twice.
            if (filled == true)
            {
                return;
            }

            // Instances are created first, so they already exist in the hierarchy when the member
            // paths are looked up.
            InjectPrefabInstance(obj);

            InjectMembers(obj);

            // The flag is set only after both steps finish; an exception in either step leaves it
            // false.
            filled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear<T>(T obj)
        {
            if (filled == false)
            {
                return;
            }

            filled = false;

            foreach (var injectedMemberPair in injectedMembers)
            {
                KeyValuePair<string, MemberInfo> pair = injectedMemberPair;

                // Every recorded member is reset to null on the object passed here, which must be
                // the same object that was filled.
                pair.Value.SetValue(obj, null);
            }

            injectedMembers.Clear();

            // clear injected prefab instances
            foreach (var item in prefabInstances)
            {
                // Entries whose GameObject was already destroyed compare equal to null and are
                // skipped.
                if (item.Value == null)
                {
                    continue;
                }

                var prefabTag = item.Value.GetComponent<PrefabTag>();
                // Instances without a PrefabTag, or with UsePool off, are destroyed; tagged pooled
                // instances go back to the pool.
                if (prefabTag == null || prefabTag.UsePool == false)
                {
                    item.Value.DestroySelf();
                }
                else
                {
                    EffectPrefabPool.Despawn(item.Value, true);
                }
            }

            prefabInstances.Clear();
        }

        /// <summary>
        /// AllowMultiple lets one class request several prefabs.
        /// </summary>
        [System.AttributeUsageAttribute(System.AttributeTargets.Class, AllowMultiple = true)]
        [MeansImplicitUse(ImplicitUseKindFlags.Assign)]
        public class PrefabAttribute : Attribute
        {
            // prefab path to instantiate
            public string PrefabPath;

            // instance name in hierarchy
            public string InstanceName;

            // parent object path in hierarchy
            public string ParentPath;

            // instantiate by pooling
            public bool UsePool = false;

            /// <summary>
            /// UsePool is not a constructor parameter, so it is set as a named argument such as
            /// UsePool = true.
            /// </summary>
            public PrefabAttribute(string prefabPath, string instanceName = null, string parentPath = null)
            {
                PrefabPath = prefabPath;
                InstanceName = instanceName;
                ParentPath = parentPath;
            }
        }

        [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
        [MeansImplicitUse(ImplicitUseKindFlags.Assign)]
        public class SceneObjectAttribute : Attribute
        {
            public string Path;
            /// <summary>
            /// The path is split once here, and the tokens are reused by both the local and the
            /// scene-wide lookup.
            /// </summary>
            public string[] PathTokens;

            /// <summary>
            /// Path from the scene root, or from the owner when it starts with "./".
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public SceneObjectAttribute(string path)
            {
                Path = path;
                // Empty tokens from adjacent or trailing separators are dropped.
                PathTokens = path.Split(Separator.DIRECTORY_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
            }

            public bool IsLocalPath
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    // Null or empty tokens count as not local, and only an exact "." as the first
                    // token qualifies, so ".." does not.
                    return !ArrayExtMethod.IsNullOrEmpty(PathTokens) && PathTokens[0] == ".";  // "."로 시작하면 로컬 경로
                }
            }
        }
    }
}
