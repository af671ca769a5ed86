/*
 * Merges each loaded, non-active scene that has no root objects into the active scene. MergeScenes
 * removes the source scene, which shrinks sceneCount and shifts later scenes down one index.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Melvezo
{
    public static class SceneManagerEx
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveEmptyScenes()
        {
            var activeScene = SceneManager.GetActiveScene();

            for (int i = 0; i < SceneManager.sceneCount; ++i)
            {
                var scene = SceneManager.GetSceneAt(i);
                // The active scene is the merge target, so it is skipped.
                if (scene == activeScene)
                {
                    continue;
                }
                if (scene.rootCount == 0 && scene.isLoaded == true)
                {
                    SceneManager.MergeScenes(scene, activeScene);
                    // Steps back so the scene that slid into index i is still checked. With [A
                    // active, B empty, C empty], merging B moves C to index 1, and i returns to 1.
                    i--;
                }
            }
        }
    }
}
