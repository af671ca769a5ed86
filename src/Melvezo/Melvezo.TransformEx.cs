/*
 * Creates, finds and destroys GameObjects through their transforms. Each Create overload funnels
 * into the Transform-parent version, which makes the object and attaches it. The path version
 * resolves the parent with GameObjectEx.Find and falls back to no parent, with a warning, when
 * nothing is found.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public static class TransformEx
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Transform Create(string name, string path = null)
        {
            Transform parentTr = null;
            if (!path.IsNullOrEmpty())
            {
                GameObject parentObj = GameObjectEx.Find(path);

                if (parentObj != null)
                {
                    parentTr = parentObj.transform;
                    return Create(name, parentTr: parentTr);
                }
                else
                {
                    Debug.LogWarning("TransformEx.Create(): Can't find parent: " + path);
                    // parentTr is still null here, so the object is created without a parent.
                    return Create(name, parentTr);
                }
            }
            else
            {
                // The named argument selects the Transform overload. A bare null would be
                // ambiguous among the string, GameObject and Transform overloads.
                return Create(name, parentTr: null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Transform Create(string name, GameObject parentObj)
        {
            if (parentObj != null)
                return Create(name, parentTr: parentObj.transform);
            else
                return Create(name, parentTr: null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Transform Create(string name, Transform parentTr)
        {
            Transform tr = new GameObject(name).transform;

            // With worldPositionStays false, the default local position, rotation and scale are
            // kept, so the object sits at the parent's origin.
            if (parentTr != null)
                tr.SetParent(parentTr, worldPositionStays: false);

            return tr;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Transform Find(string path)
        {
            GameObject gameObj = GameObjectEx.Find(path);
            // Returns null when no object matches the path.
            return gameObj != null ? gameObj.transform : null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(Transform tr)
        {
            // The whole GameObject is destroyed, not just the transform.
            GameObjectEx.Destroy(tr.gameObject);
        }
    }
}
