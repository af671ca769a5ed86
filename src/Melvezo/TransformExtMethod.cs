/*
 * Extension methods on Unity's Transform for walking a hierarchy, finding descendants or ancestors
 * by name, path, prefix or component, toggling active state and layers, and setting single
 * position or scale axes. Most lookups rest on FindChildByName, a depth-first pre-order search;
 * the path, generic, removal and activation helpers all build on it. The exact-path variants use
 * Transform.Find instead, so they step only through direct children. The one piece of shared state
 * is a static component buffer used by the interface lookups, which is emptied before each of
 * those calls returns.
 */
namespace Melvezo
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public static class TransformExtMethod {
        /// <summary>
        /// Reused by FindInterfaceComponent so each call does not allocate a new list. It is shared
        /// by every caller, so it must be cleared on every exit path.
        /// </summary>
        static List<Component> componentBuffer = new List<Component>();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsAncestor(this Transform tr, Transform ancestor) {
            while (tr != null) {
                if (tr == ancestor)
                    return true;
                tr = tr.parent;
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetFullName(this Transform tr) {
            // Recursion builds the name root-first with no leading slash. For example, Button
            // under Panel under Root gives "Root/Panel/Button".
            if (tr.parent != null)
                return GetFullName(tr.parent) + "/" + tr.name;
            else
                return tr.name;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void MakeDefault(this Transform tr) {
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Transform AddChild(this Transform parent, string name) {
            // A new GameObject starts at the world identity pose. Passing false to SetParent keeps
            // those identity local values, so the child lands exactly on the parent's origin.
            var tr = new GameObject(name).transform;
            tr.SetParent(parent, false);
            return tr;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void AttachChild(this Transform parent, Transform child, bool keepWorldCoordinate=false) {
            child.SetParent(parent, keepWorldCoordinate);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetParent(this Transform tr, string parentPath, bool worldPositionStay=false) {
            var parent = TransformEx.Find(parentPath);
            // If the lookup fails, tr keeps its current parent and the caller learns this only
            // from the false return.
            if (parent == null)
                return false;

            tr.SetParent(parent, worldPositionStay);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool RemoveChild(this Transform tr, string path) {
            // Goes through FindChildByPath, so a name with no slash can match a descendant at any
            // depth, not only a direct child.
            var child = FindChildByPath(tr, path);
            if (child == null)
                return false;

            child.gameObject.Destroy();
            
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ClearChildren(this Transform parent) {
            // Takes index 0 each time and stops only when childCount reaches zero. The loop
            // therefore depends on each Destroy call removing the child from the hierarchy before
            // the next check.
            while (parent.childCount > 0) {
                parent.GetChild(0).gameObject.Destroy();
            }            
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Transform FindChildByName(this Transform parent, string name) {
            int count = parent.childCount;
            // Depth-first pre-order: a child's whole subtree is searched before its next sibling.
            // For example, with children A (which holds a grandchild named "B") and B, searching
            // "B" returns the grandchild under A.
            for (int i = 0; i < count; ++i) {
                var tr = parent.GetChild(i);
                if (tr.name == name)
                    return tr;

                var result = FindChildByName(tr, name);
                if (result != null)
                    return result;
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Transform FindChildByPath(this Transform parent, string path) {
            // With no slash, the name may match at any depth below parent.
            if (path.IndexOf('/') == -1)
                return FindChildByName(parent, path);

            // Empty entries are dropped, so doubled separators add no step. A path made only of
            // separators gives zero entries and returns null.
            string[] pathes = path.Split(Separator.SLASH_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
            if (pathes.Length == 0)
                return null;

            // Each segment is searched depth-first under the previous match, so segments need not
            // be direct children. For example, "UI/Button" finds the first "UI" anywhere and then
            // the first "Button" anywhere beneath it.
            for (int i = 0; i < pathes.Length; ++i) {
                if (pathes[i] == ".") // now path
                    continue;

                // Reusing parent as the cursor means a path made only of "." segments returns the
                // starting transform itself.
                parent = FindChildByName(parent, pathes[i]);
                
                if (parent == null)
                    break;
            }
            return parent;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Transform FindChildByExactPath(this Transform parent, string path) {
            // Transform.Find with a plain name checks direct children only, unlike
            // FindChildByPath.
            if (path.IndexOf('/') == -1)
                return parent.Find(path);

            string[] pathes = path.Split(Separator.SLASH_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
            if (pathes.Length == 0)
                return null;

            for (int i = 0; i < pathes.Length; ++i) {
                if (pathes[i] == ".") // now path
                    continue;

                // Each segment holds no slash, so every step moves exactly one level down. Any
                // missing level ends the walk with null.
                parent = parent.Find(pathes[i]);
                if (parent == null)
                    break;
            }
            return parent;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Transform FindChildByNamePrefix(this Transform parent, string prefix, bool recursive) {
            int count = parent.childCount;
            for (int i = 0; i < count; ++i) {
                var tr = parent.GetChild(i);
                // string.StartsWith(string) compares using the current culture. An empty prefix
                // matches the first child.
                if (tr.name.StartsWith(prefix))
                    return tr;

                // Uses the same pre-order as FindChildByName: a matching child is returned before
                // anything deeper in its subtree is examined.
                if (recursive) {
                    var result = FindChildByNamePrefix(tr, prefix, true);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T FindChildByName<T>(this Transform parent, string name) where T : Component {
            // Only the first transform with that name is checked. If it lacks T, the result is
            // null even when a later match has T.
            var tr = FindChildByName(parent, name);
            if (tr == null)
                return null;
            return tr.GetComponent<T>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T FindChildByPath<T>(this Transform parent, string path) where T : Component {
            var tr = FindChildByPath(parent, path);
            if (tr == null)
                return null;
            return tr.GetComponent<T>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T FindChildByExactPath<T>(this Transform parent, string path) where T : Component {
            var tr = FindChildByExactPath(parent, path);
            if (tr == null)
                return null;
            return tr.GetComponent<T>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<T> FindChilds<T>(this Transform parent) where T : Component {
            var list = new List<T>();

            int count = parent.childCount;
            for (int i = 0; i < count; ++i) {
                var tr = parent.GetChild(i);
                var child = tr.GetComponent<T>();
                if (child != null)
                    list.Add(child);

                FindChilds(tr, list);
            }
            return list;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void FindChilds<T>(this Transform parent, List<T> list) where T : Component {
            int count = parent.childCount;
            for (int i = 0; i < count; ++i) {
                var tr = parent.GetChild(i);
                var child = tr.GetComponent<T>();
                if (child != null)
                    list.Add(child);

                FindChilds(tr, list);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T FindDownward<T>(this Transform tr) where T : Component {
            // Checks tr itself before any child, then descends depth-first. The first object found
            // carrying T wins.
            var cmp = tr.GetComponent<T>();
            if (cmp != null)
                return cmp;

            int count = tr.childCount;
            for (int i = 0; i < count; ++i) {
                cmp = FindDownward<T>(tr.GetChild(i));
                if (cmp != null)
                    return cmp;
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Transform FindRoot(this Transform child) {
            // Climbs one parent at a time until none is left. A transform with no parent is
            // returned unchanged as its own root.
            for (Transform parent = child.parent; parent != null; parent = child.parent)
                child = parent;
            return child;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void RemoveComponent<T>(this Transform tr, bool recursive=false) where T : Component {
            var cmp = tr.GetComponent<T>();
            // Object.Destroy takes effect later in the frame, so GetComponent<T> may still return
            // this component until then. Only the first T on each object is removed per call.
            if (cmp != null)
                UnityEngine.Object.Destroy(cmp);

            if (recursive) {
                int count = tr.childCount;
                for (int i = 0; i < count; ++i) {
                    // Each level recurses with recursive set to true, so every descendant is
                    // covered regardless of depth.
                    RemoveComponent<T>(tr.GetChild(i), true);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T FindInterfaceComponent<T>(this Transform tr) where T : class
        {
            tr.GetComponents(componentBuffer);
            foreach (var cmp in componentBuffer)
            {
                var result = cmp as T;
                if (result != null)
                {
                    // Emptied before returning so the static buffer keeps no component references
                    // between calls.
                    componentBuffer.Clear();
                    return result;
                }
            }
            componentBuffer.Clear();
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T FindInterfaceComponentUpward<T>(this Transform tr) where T : class
        {
            // Starts at the parent, so components on tr itself are never considered. The search
            // then climbs to the root.
            tr = tr.parent;
            while (tr != null) {
                var cmp = tr.FindInterfaceComponent<T>();
                if (cmp != null)
                    return cmp;
                tr = tr.parent;
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetChildActiveByName(this Transform tr, string childName, bool active) {
            // The name may match a descendant at any depth, since this uses FindChildByName.
            var child = FindChildByName(tr, childName);
            if (child == null)
                return false;

            child.SetActive(active);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetChildActiveByPath(this Transform tr, string childPath, bool active) {
            var child = FindChildByPath(tr, childPath);
            if (child == null)
                return false;

            child.SetActive(active);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetChildrenActive(this Transform tr, bool active) {
            // Affects direct children only; deeper descendants are left as they are.
            int count = tr.childCount;
            for (int i = 0; i < count; ++i) {
                tr.GetChild(i).SetActive(active);                
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetPrefixedChildrenActive(this Transform tr, string prefix, bool active) {
            // Only direct children are tested here, unlike FindChildByNamePrefix, which can
            // recurse. The comparison is culture-sensitive StartsWith.
            int count = tr.childCount;
            for (int i = 0; i < count; ++i) {
                var child = tr.GetChild(i);

                if (child.name.StartsWith(prefix))
                    child.SetActive(active);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetLayer(this Transform tr, string layer, bool recursive=true) {
            // LayerMask.NameToLayer returns -1 for an unknown layer name, and that value is passed
            // on unchanged.
            SetLayer(tr, LayerMask.NameToLayer(layer), recursive);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetLayer(this Transform tr, int layer, bool recursive=true) {
            // Defaults to recursive, so the whole subtree below tr gets the same layer unless
            // false is passed.
            tr.gameObject.layer = layer;

            if (recursive) {
                int count = tr.childCount;
                for (int i = 0; i < count; ++i) {
                    SetLayer(tr.GetChild(i), layer, true);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetPositionX(this Transform tr, float x) {
            // Works in world space: only x is replaced, and the other two axes are read back from
            // the current world position.
            tr.position = tr.position.OverrideX(x);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetPositionY(this Transform tr, float y) {
            tr.position = tr.position.OverrideY(y);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetPositionZ(this Transform tr, float z) {
            tr.position = tr.position.OverrideZ(z);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetPositionXY(this Transform tr, float x, float y) {
            // Keeps the current world z. For example, a position of (1, 2, 5) with x = 3, y = 4
            // becomes (3, 4, 5).
            tr.position = new Vector3(x, y, tr.position.z);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetPositionXY(this Transform tr, Vector2 pos) {
            tr.position = new Vector3(pos.x, pos.y, tr.position.z);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetLocalPositionX(this Transform tr, float x) {
            // Local-space counterpart of SetPositionX. The parent's transform decides where this
            // puts the object in the world.
            tr.localPosition = tr.localPosition.OverrideX(x);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetLocalPositionY(this Transform tr, float y) {
            tr.localPosition = tr.localPosition.OverrideY(y);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetLocalPositionZ(this Transform tr, float z) {
            tr.localPosition = tr.localPosition.OverrideZ(z);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetLocalPositionXY(this Transform tr, float x, float y) {
            // Keeps the current local z, so objects in a layered 2D setup stay at their depth.
            tr.localPosition = new Vector3(x, y, tr.localPosition.z);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetLocalPositionXY(this Transform tr, Vector2 xy) {
            tr.localPosition = new Vector3(xy.x, xy.y, tr.localPosition.z);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetLocalScaleX(this Transform tr, float x) {
            // localScale is relative to the parent, so the visible size also depends on the
            // parent's scale.
            tr.localScale = tr.localScale.OverrideX(x);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetLocalScaleY(this Transform tr, float y) {
            tr.localScale = tr.localScale.OverrideY(y);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetLocalScaleZ(this Transform tr, float z) {
            tr.localScale = tr.localScale.OverrideZ(z);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetLocalScaleXY(this Transform tr, float x, float y) {
            // Keeps the current local z scale. For example, (2, 2, 1) with x = 3, y = 4 becomes
            // (3, 4, 1).
            tr.localScale = new Vector3(x, y, tr.localScale.z);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetLocalScaleXY(this Transform tr, Vector2 xy) {
            tr.localScale = new Vector3(xy.x, xy.y, tr.localScale.z);
        }

        /// <summary>
        /// Turns tr so its forward axis points at target, keeping root's up axis as up; nothing
        /// changes when the two positions are the same.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void LookAtDirectional(this Transform tr, Transform target, Transform root) {
            // World-space vector from tr to target. Its length does not matter, because
            // LookRotation uses only its direction.
            var direction = target.position - tr.position;
            // Skips a zero vector, which gives LookRotation no direction to face. When root is
            // null, world up is used in place of root's up axis.
            if (direction.sqrMagnitude > 0f)
                tr.rotation = Quaternion.LookRotation(direction, root != null ? root.up : Vector3.up);
        }
    }
}
