/*
 * Helpers that create, locate, reparent and destroy GameObjects by name or by slash-separated
 * path. The Create overloads resolve a parent (a path through Find, or a GameObject through its
 * transform) and then all end in the Transform overload. Find starts from GameObject.Find, so it
 * only reaches active objects. SearchByName and SearchByPath start from every root found through
 * Resources.FindObjectsOfTypeAll, which also includes inactive objects. Both search families walk
 * further path segments with FindChild. SearchByName fills the shared static gameObjBuffer, which
 * each call clears and refills.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public static class GameObjectEx
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GameObject Create(string name, string path = null, bool reserveWorldPos = false)
        {
            Transform parentTr = null;
            // With no path, the object is created at the scene root. With a path that does not
            // resolve, a warning is logged and the object is still created at the root rather than
            // failing.
            if (path.IsNullOrEmpty() == false)
            {
                GameObject parentObj = Find(path);
                if (parentObj == null)
                {
                    Debug.LogWarning($"GameObjectEx.Create(): Can't find parent: {path}");
                }
                else
                {
                    parentTr = parentObj.transform;
                }
            }

            return Create(name, parentTr, reserveWorldPos);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GameObject Create(string name, string[] pathToken = null, bool reserveWorldPos = false)
        {
            Transform parentTr = null;
            if (pathToken.IsNullOrEmpty() == false)
            {
                GameObject parentObj = Find(pathToken);
                if (parentObj == null)
                {
                    Debug.LogWarning($"GameObjectEx.Create(): Can't find parent: {pathToken.DumpString("/")}");
                }
                else
                {
                    parentTr = parentObj.transform;
                }
            }

            return Create(name, parentTr, reserveWorldPos);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GameObject Create(string name, GameObject parentObj, bool reserveWorldPos = false)
        {
            return Create(name, parentObj != null ? parentObj.transform : null, reserveWorldPos);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GameObject Create(string name, Transform parentTr, bool reserveWorldPos = false)
        {
            GameObject obj = new GameObject(name);
            if (parentTr != null)
            {
                // A new GameObject starts at the origin. With reserveWorldPos false, it keeps a
                // zero local position and so sits at the parent's position. With true, it stays at
                // the world origin.
                obj.transform.SetParent(parentTr, reserveWorldPos);
            }
            return obj;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GameObject Find(string path)
        {
            // A name without '/' goes straight to GameObject.Find.
            if (path.IndexOf('/') == -1)
            {
                return GameObject.Find(path);
            }

            // Empty entries are dropped, so "/Canvas//Panel/" becomes ["Canvas", "Panel"]. A path
            // of only slashes gives no tokens and returns null.
            var tokens = path.Split(Separator.SLASH_SEPARATOR, System.StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 0)
            {
                return null;
            }
            GameObject obj = GameObject.Find(tokens[0]);
            // Only the first token is looked up globally. For "Canvas/Panel/Button", Panel is
            // looked up under Canvas and Button under Panel. The loop stops at the first segment
            // that is not found, and null is returned.
            for (int i = 1; obj != null && i < tokens.Length; ++i)
            {
                obj = obj.FindChild(tokens[i]);
            }
            return obj;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GameObject Find(string[] pathTokens)
        {
            // A null or empty token array returns null.
            if (pathTokens.IsNullOrEmpty())
            {
                return null;
            }

            if (pathTokens.Length == 1)
            {
                return GameObject.Find(pathTokens[0]);
            }

            GameObject obj = GameObject.Find(pathTokens[0]);
            
            for (int i = 1; obj != null && i < pathTokens.Length; ++i)
            {
                obj = obj.FindChild(pathTokens[i]);
            }
            return obj;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GameObject SearchByName(string name)
        {
            // The buffer is refilled on every call. Roots are checked in the order
            // GetRootGameObjects collected them, and the first name match, at any depth, wins.
            GetRootGameObjects(gameObjBuffer);
            foreach (var obj in gameObjBuffer)
            {
                if (obj.name == name)
                {
                    return obj;
                }

                GameObject result = obj.FindChildByName(name);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GameObject SearchByPath(string path)
        {
            if (path.IndexOf('/') == -1)
            {
                return SearchByName(path);
            }

            var tokens = path.Split(Separator.SLASH_SEPARATOR, System.StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 0)
            {
                return null;
            }

            // Unlike Find, the first segment may be at any depth and may be inactive. Only the
            // later segments must follow directly beneath it.
            var obj = SearchByName(tokens[0]);
            for (int i = 1; obj != null && i < tokens.Length; ++i)
            {
                obj = obj.FindChild(tokens[i]);
            }

            return obj;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<GameObject> GetRootGameObjects()
        {
            var results = new List<GameObject>();
            GetRootGameObjects(results);
            return results;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetRootGameObjects(List<GameObject> results)
        {
            // The caller's list is cleared first, so results from earlier calls do not accumulate.
            results.Clear();
            var transforms = Resources.FindObjectsOfTypeAll<Transform>();
            foreach (var transform in transforms)
			{
                // Many transforms share one root. AddIfNotExist keeps each root only once.
                results.AddIfNotExist(transform.root.gameObject);
            }
            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Find<T>(string path) where T : Component
        {
            var obj = Find(path);
            if (obj == null)
            {
                return null;
            }
            // Returns null when the path does not resolve; otherwise returns GetComponent's
            // result, which may itself be null.
            return obj.GetComponent<T>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GameObject AttachChild(string parentPath, GameObject child)
        {
            return AttachChild(parentPath, child.transform);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GameObject AttachChild(string parentPath, Transform child)
        {
            GameObject parent = Find(parentPath);
            if (parent == null) 
            {
                Debug.LogError($"GameObjectEx.AttachChild(): Can't fine the parent: {parentPath}");
                return null;
            }

            // worldPositionStays is false, so the child keeps its local position, rotation and
            // scale and moves with the parent's placement. If the parent is missing, the child is
            // left where it was.
            child.SetParent(parent.transform, false);
            return parent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T FindInterfaceComponent<T>(this GameObject gameObj) where T : class
        {
            return gameObj.transform.FindInterfaceComponent<T>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(this GameObject gameObj)
        {
            // Detaching first removes the object from its parent's hierarchy at once. Path lookups
            // and child counts then stop seeing it, even though Object.Destroy only takes effect
            // at the end of the frame.
            gameObj.transform.SetParent(null);
            // Application.isEditor is true in edit mode and in play mode inside the editor. In
            // both cases DestroyImmediate runs, because Object.Destroy cannot be used in edit
            // mode.
            if (Application.isEditor == true)
            {
                Object.DestroyImmediate(gameObj);
            } 
            else
            {
                Object.Destroy(gameObj, 0);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GameObject MoveTo(string childPath, string parentPath, bool worldPositionStay = false)
        {
            var obj = Find(childPath);
            if (obj == null)
            {
                Debug.LogError($"GameObjectEx.MoveTo(): No such GameObject: {childPath}");
                return null;
            }

            obj.transform.SetParent(parentPath, worldPositionStay);
            return obj;
        }

        /// <summary>
        /// Reused by SearchByName so each search does not allocate a new list. Its contents are
        /// overwritten on every call.
        /// </summary>
        static List<GameObject> gameObjBuffer = new List<GameObject>();
    }
}
