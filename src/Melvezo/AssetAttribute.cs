/*
 * Declares attributes for fields and properties that store an asset path. AssetInstanceAttribute
 * is the same marker with Instancing set to true. MeansImplicitUse tells JetBrains tools that
 * marked members are assigned elsewhere.
 */
using System;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Object = UnityEngine.Object;

namespace Melvezo
{
    [MeansImplicitUse(ImplicitUseKindFlags.Assign)]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class AssetAttribute : Attribute
    {
        public string Path;

        /// <summary>
        /// Stays false unless it is set as a named attribute argument or by AssetInstanceAttribute.
        /// </summary>
        public bool Instancing;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AssetAttribute(string path)
        {
            Path = path;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    [MeansImplicitUse(ImplicitUseKindFlags.Assign)]
    public class AssetInstanceAttribute : AssetAttribute
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AssetInstanceAttribute(string path) : base(path)
        {
            Instancing = true;
        }
    }
}
