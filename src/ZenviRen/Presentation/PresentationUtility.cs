/*
 * Finds or creates a named prefab instance under the scene object named Root.
 */
using UnityEngine;
using Melvezo;

namespace ZenviRen.Presentation
{
	public static class PresentationUtility
	{
        public static GameObject GetOrCreateGameObjectOnRoot(GameObject prefab, string name)
		{
			if (prefab == null)
                return null;
            
            GameObject root = GameObjectEx.Find("Root");
            // Without Root, every call makes a new unparented instance, and no name check is done.
            if (root == null)
            {
                var go = GameObject.Instantiate(prefab);
                go.name = name;
                return go;
            }

            // Any child with this name is returned, whichever prefab it came from.
            GameObject find = root.FindChildByName(name);
            if (find != null)
                return find;

			GameObject Inst = GameObject.Instantiate(prefab, root.transform);
			Inst.name = name;
			return Inst;
        }
	}
}
