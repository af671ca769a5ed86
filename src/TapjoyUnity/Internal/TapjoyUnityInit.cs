/*
 * On the first Awake of any instance, installs the Android API binding, forwards Unity scene
 * events to UnityDependency and fills its delegates for scene queries and JSON serialization. Each
 * Unity Scene is handed over as a SceneCompat built by Wrap.
 */
using System.Runtime.CompilerServices;
using TapjoyUnity.Internal.UnityCompat;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TapjoyUnity.Internal
{
    /// <summary>
    /// Unity-specific initializer.
    /// </summary>
    public sealed partial class TapjoyUnityInit : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by every instance and lasts for the app domain.
        /// </summary>
        private static bool initialized;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            // Later instances return here, so the event handlers are added only once and each
            // scene event is forwarded once.
            if (initialized) { return; }
            initialized = true;
            ApiBindingAndroid.Install();
            // Monitor Unity scene change to synchronize scene data.
            SceneManager.activeSceneChanged += (oldScene, newScene) =>
                UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene));
            // The load mode is passed as its integer value.
            SceneManager.sceneLoaded += (scene, mode) =>
                UnityDependency.OnSceneLoaded(Wrap(scene), (int) mode);
            SceneManager.sceneUnloaded += scene =>
                UnityDependency.OnSceneUnloaded(Wrap(scene));

            // Provide a way to access Unity's SceneManager.
            UnityDependency.sceneCount = () => SceneManager.sceneCount;
            UnityDependency.GetActiveScene = () => Wrap(SceneManager.GetActiveScene());
            UnityDependency.GetSceneAt = index => Wrap(SceneManager.GetSceneAt(index));

            UnityDependency.ToJson = o => JsonUtility.ToJson(o);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SceneCompat Wrap(Scene scene)
        {
            // Reads validity, build index, name and path once, when Wrap is called, and passes
            // them with the scene.
            return new SceneCompat(scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
        }
        static TapjoyUnityInit()
        {
        }
    }
}
