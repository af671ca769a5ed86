/*
 * Marks a field or property with a scene path, which is split once at construction into tokens so
 * that IsLocalPath can test the first token without parsing the string again.
 */
using System;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using UnityEngine;
using UObject = UnityEngine.Object;
using Object = System.Object;

namespace Melvezo
{
    [AttributeUsage(AttributeTargets.Field |
                    AttributeTargets.Property)]
    [MeansImplicitUse(ImplicitUseKindFlags.Assign)]
    public class SceneObjectAttribute : Attribute
    {
        public string   Path;
        public string[] PathTokens;

        /// <summary>
        /// Path of the object from the scene root, or from the owner when it starts with "./".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SceneObjectAttribute(string path)
        {
            Path = path;
            // Empty tokens from leading or repeated separators are dropped, so a path made only of
            // separators yields an empty array.
            PathTokens = path.Split(Separator.DIRECTORY_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
        }

        public bool IsLocalPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Empty tokens mean not local; otherwise only an exact "." first token counts, so
                // ".." does not.
                return !ArrayExtMethod.IsNullOrEmpty(PathTokens) &&
                       PathTokens[0] == ".";
            }
        }
    }
}
