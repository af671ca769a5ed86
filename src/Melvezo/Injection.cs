/*
 * Declares attributes that tag fields and properties with lookup data: a scene object's path and
 * name, an injected value's key and options, or a prefab with its parent, instance name and
 * pooling options. MeansImplicitUse tells JetBrains code analysis to treat tagged members as used
 * or assigned.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    [MeansImplicitUse(ImplicitUseKindFlags.Default)]
    public class GameObjectAttribute : Attribute
    {
        public string ParentPath;
        public string[] ParentPathTokens;
        public string Name;
    }


    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    [MeansImplicitUse(ImplicitUseKindFlags.Assign)]
    public class InjectionAttribute : Attribute
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public InjectionAttribute() { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public InjectionAttribute(object name)
        {
            Name = name;
        }
        /// <summary>
        /// Name is typed object, so a key of any type can be given.
        /// </summary>
        public object Name;
        public bool CanBeNull;
        public bool PostInject;
        public string TypeName;
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    [MeansImplicitUse(ImplicitUseKindFlags.Assign)]
    public partial class PrefabAttribute : Attribute
    {
        public string PrefabName;
        public string ParentPath;
        public string InstanceName;
        public bool UsePool;
        public string ChildPath = null;
        public bool DoNotInitializeTransform;
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    [MeansImplicitUse(ImplicitUseKindFlags.Assign)]
    public class PrefabPoolAttribute : PrefabAttribute
    { 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PrefabPoolAttribute(string prefabName, string parentPath = null, string instanceName = null) 
            : base(prefabName, parentPath, instanceName)
        {
            // This runs after the base constructor, so UsePool ends up true.
            UsePool = true;
        }
    }
}
