/*
 * Extension helpers for GameObject: one builds a slash-separated path by walking up the transform
 * parents, optionally prefixed by the scene name or cut off below a given ancestor, and one
 * fetches a component of a runtime type or adds it if absent.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace IxmeZa
{
    public static class MVGameObjectEx
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetHierarchyName(this GameObject gobj, bool includeSceneName = false)
        {
            string name = gobj.name;
            // Each step prepends the parent's name, e.g. Hand under Arm under Body gives
            // "Body/Arm/Hand".
            while (gobj.transform.parent != null)
            {
                gobj = gobj.transform.parent.gameObject;
                name = $"{gobj.name}/{name}";
            }
            // After the loop gobj is the root, so the scene is read from the topmost object.
            if (includeSceneName) name = $"{gobj.scene.name}/{name}";
            return name;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetHierarchyName(this GameObject gobj, GameObject stopObject)
        {
            string name = gobj.name;
            while (gobj.transform.parent != null)
            {
                // The check runs before moving up, so stopObject's own name is left out; if
                // stopObject is not an ancestor, the walk goes to the root as in the other
                // overload.
                if (gobj.transform.parent == stopObject.transform) break;
                gobj = gobj.transform.parent.gameObject;
                name = $"{gobj.name}/{name}";
            }
            return name;
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Component GetOrAddComponent(this GameObject gameObj, System.Type type)
        {
            var result = gameObj.GetComponent(type);
            // Uses Unity's overloaded comparison, so a destroyed component also counts as missing
            // and a new one is added.
            if (result == null)
            {
                return gameObj.AddComponent(type);
            }
            else return result;
        }
    }
}
