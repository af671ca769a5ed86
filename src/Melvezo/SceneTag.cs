/*
 * Stores string tags for the active scene on a hidden root object named #SceneTag#, which is
 * created on demand when the static Add, Remove and Contains calls need it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Melvezo
{
    public partial class SceneTag : MonoBehaviour
    {
        /// <summary>
        /// Shared list reused on each lookup, so a new root-object array is not allocated every
        /// call.
        /// </summary>
        static List<GameObject> gameObjBuffer = new List<GameObject>();

        public static bool Add(string tag)
        {
            var sceneTag = GetSceneTagComponent();
            return sceneTag.tags.Add(tag);
        }

        public static bool Remove(string tag)
        {
            var sceneTag = GetSceneTagComponent();
            return sceneTag.tags.Remove(tag);
        }

        public static bool Contains(string tag)
        {
            var sceneTag = GetSceneTagComponent();
            return sceneTag.tags.Contains(tag);
        }

        static SceneTag GetSceneTagComponent()
        {
            gameObjBuffer.Clear();

            Scene activeScene = SceneManager.GetActiveScene();
            activeScene.GetRootGameObjects(gameObjBuffer);

            // Only root objects are searched; the first one with the matching name is used, and
            // its SceneTag component is returned, null if it has none.
            foreach (GameObject gameObj in gameObjBuffer)
            {
                if (gameObj.name == "#SceneTag#")
                {
                    return gameObj.GetComponent<SceneTag>();
                }
            }

            // The new object is a root of the active scene, so later lookups find it;
            // HideAndDontSave keeps it out of the hierarchy view and scene saves.
            var newObj = new GameObject("#SceneTag#");
            newObj.hideFlags = HideFlags.HideAndDontSave;

            return newObj.AddComponent<SceneTag>();
        }
    }
}
