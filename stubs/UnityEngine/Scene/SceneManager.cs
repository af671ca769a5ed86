// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode): scenes are named object groups, loaded empty.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    [Serializable]
    public struct Scene : IEquatable<Scene>
    {
        private readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }

        public int handle => m_Handle;
        private SceneManager.SceneData Data => SceneManager.Get(m_Handle);
        public bool IsValid() => Data != null;
        public string name { get => Data?.name; set { if (Data != null) Data.name = value; } }
        public string path => Data?.path ?? "";
        public int buildIndex => Data?.buildIndex ?? -1;
        public bool isLoaded => Data?.loaded ?? false;
        public int rootCount => Engine.Roots(m_Handle).Count();
        public GameObject[] GetRootGameObjects() => Engine.Roots(m_Handle).ToArray();
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(Engine.Roots(m_Handle)); }

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneData { public int handle; public string name; public string path; public int buildIndex; public bool loaded; }

        internal const int DontDestroyOnLoadScene = 1;
        private static readonly List<SceneData> s_Scenes = new List<SceneData>();
        private static SceneData s_DontDestroy;
        private static int s_NextHandle = 2;
        private static int s_Active;

        /// <summary>Scene names the Player knows as "in the build" (buildIndex); others load as asset-bundle scenes (buildIndex -1).</summary>
        public static List<string> BuildScenesStandIn { get; } = new List<string> { "StartScene" };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneManager() { ResetScenes(); }

        internal static void ResetScenes()
        {
            s_Scenes.Clear();
            s_DontDestroy = new SceneData { handle = DontDestroyOnLoadScene, name = "DontDestroyOnLoad", path = "", buildIndex = -1, loaded = true };
            s_NextHandle = 2;
            var first = NewScene("StartScene");
            s_Active = first.handle;
        }

        private static SceneData NewScene(string name)
        {
            int bi = BuildScenesStandIn.IndexOf(name);
            // The path is built from the name under one of two fixed folders, not read from a
            // scene asset.
            var d = new SceneData { handle = s_NextHandle++, name = name, path = bi >= 0 ? $"Assets/Scenes/{name}.unity" : $"Assets/Bundles/{name}.unity", buildIndex = bi, loaded = true };
            s_Scenes.Add(d);
            return d;
        }

        internal static SceneData Get(int handle)
            => handle == DontDestroyOnLoadScene ? s_DontDestroy : s_Scenes.FirstOrDefault(s => s.handle == handle && s.loaded);

        internal static int ActiveSceneHandle => s_Active;

        public static int sceneCount => s_Scenes.Count;
        public static int sceneCountInBuildSettings => BuildScenesStandIn.Count;
        public static Scene GetActiveScene() => new Scene(s_Active);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || scene.handle == DontDestroyOnLoadScene) return false;
            Scene old = GetActiveScene();
            s_Active = scene.handle;
            if (old != scene) activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(s_Scenes[index].handle);
        public static Scene GetSceneByName(string name) => new Scene(s_Scenes.FirstOrDefault(s => s.name == name || s.path == name)?.handle ?? 0);
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(s_Scenes.FirstOrDefault(s => s.buildIndex == buildIndex)?.handle ?? 0);
        public static Scene CreateScene(string sceneName) => new Scene(NewScene(sceneName).handle);

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null || !scene.IsValid()) return;
            if (go.transform.parent != null) { Debug.LogError("Gameobject is not a root in a scene"); return; }
            go.MoveToScene(scene.handle);
        }

        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            if (!sourceScene.IsValid() || !destinationScene.IsValid()) return;
            foreach (var go in Engine.Roots(sourceScene.handle).ToArray()) go.MoveToScene(destinationScene.handle);
            UnloadNow(sourceScene);
        }

        private static string NameOf(string sceneNameOrPath)
        {
            string n = sceneNameOrPath ?? "";
            int slash = n.LastIndexOf('/');
            if (slash >= 0) n = n.Substring(slash + 1);
            if (n.EndsWith(".unity")) n = n.Substring(0, n.Length - 6);
            return n;
        }

        private static string NameOf(int buildIndex)
            => buildIndex >= 0 && buildIndex < BuildScenesStandIn.Count ? BuildScenesStandIn[buildIndex] : "Scene" + buildIndex;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Unity finishes a LoadScene in the next frame; the scene's (empty) content appears at once here, the event on the next frame.
            var op = new AsyncOperation { IsSceneLoad = true };
            string n = NameOf(sceneName);
            AsyncOps.CompleteAfterFrames(op, 1, () => LoadNow(n, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation { IsSceneLoad = true };
            string n = NameOf(sceneName);
            AsyncOps.SetProgress(op, 0.1f);
            // Progress is fixed at 0.1 until the load runs after two frames, unlike Unity, where
            // progress advances with the actual loading.
            AsyncOps.CompleteAfterFrames(op, 2, () => LoadNow(n, mode));
            return op;
        }

        private static Scene LoadNow(string name, LoadSceneMode mode)
        {
            Scene old = GetActiveScene();
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in s_Scenes.ToArray()) UnloadNow(new Scene(s.handle));
            }
            var d = NewScene(name);
            Scene scene = new Scene(d.handle);
            if (mode == LoadSceneMode.Single)
            {
                s_Active = d.handle;
                Time.LevelLoaded();
            }
            Engine.RaiseSceneBuilding(scene);
            sceneLoaded?.Invoke(scene, mode);
            if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(old, scene);
            return scene;
        }

        private static void UnloadNow(Scene scene)
        {
            var d = s_Scenes.FirstOrDefault(s => s.handle == scene.handle);
            if (d == null) return;
            foreach (var go in Engine.Roots(d.handle).ToArray()) Lifecycle.DestroyGameObject(go);
            d.loaded = false;
            s_Scenes.Remove(d);
            if (s_Active == d.handle) s_Active = s_Scenes.Count > 0 ? s_Scenes[0].handle : 0;
            sceneUnloaded?.Invoke(scene);
        }

    }
}
