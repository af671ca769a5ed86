// Stand-in for the Unity player loop: object registry, frame loop (Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, Destroy), quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

using Object = UnityEngine.Object;

namespace UnityStandIn
{
    public static class Engine
    {
        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> s_BehaviourSet = new HashSet<MonoBehaviour>(ReferenceEqualityComparer.Instance as IEqualityComparer<MonoBehaviour>);
        private static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        private static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();
        private static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        private static readonly List<(Action hook, int order)> s_Hooks = new List<(Action, int)>();
        private static readonly List<(AsyncOperation op, int frame, Action onDone)> s_PendingOps = new List<(AsyncOperation, int, Action)>();
        private static float s_FixedAccumulator;

        public static string ResourcesRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string DataRoot { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "PlayerData");
        public static float FrameDelta { get; set; } = 1f / 60f;
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static bool QuitRequested { get; internal set; }
        public static bool InFrame { get; private set; }

        public static event Action<string, string, LogType> LogReceived;

        /// <summary>Raised when a scene was made by LoadScene/LoadSceneAsync, before SceneManager.sceneLoaded: the place to build its objects.</summary>
        public static event Action<UnityEngine.SceneManagement.Scene> SceneBuilding;
        internal static void RaiseSceneBuilding(UnityEngine.SceneManagement.Scene scene)
        {
            try { SceneBuilding?.Invoke(scene); } catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Folder of Application.streamingAssetsPath (default: DataRoot/StreamingAssets).</summary>
        public static string StreamingAssetsRoot { get; set; }

        private static int s_MainThread = Environment.CurrentManagedThreadId;
        private static readonly System.Collections.Concurrent.ConcurrentQueue<(string, string, LogType)> s_ThreadLogs = new System.Collections.Concurrent.ConcurrentQueue<(string, string, LogType)>();
        /// <summary>True on the thread that runs the frames (Unity's main thread).</summary>
        public static bool IsMainThread => Environment.CurrentManagedThreadId == s_MainThread;

        // ---- logging ----
        public static void Log(string message) => Log(message, "", LogType.Log);
        public static void Log(string message, string stackTrace, LogType type)
        {
            string prefix = type switch
            {
                LogType.Warning => "[Warning] ",
                LogType.Error => "[Error] ",
                LogType.Assert => "[Assert] ",
                LogType.Exception => "[Exception] ",
                _ => ""
            };
            Console.WriteLine(prefix + message);
            if (!string.IsNullOrEmpty(stackTrace) && type == LogType.Exception) Console.WriteLine(stackTrace);
            try
            {
                LogReceived?.Invoke(message, stackTrace, type);
                Application.RaiseLogThreaded(message, stackTrace, type);
                // Application.logMessageReceived runs on the main thread only; logs of other threads wait for the next frame.
                if (IsMainThread) Application.RaiseLog(message, stackTrace, type);
                else s_ThreadLogs.Enqueue((message, stackTrace, type));
            }
            catch (Exception e) { Console.WriteLine("[Exception] in log handler: " + e); }
        }

        // ---- registry ----
        internal static void RegisterGameObject(GameObject go) => s_GameObjects.Add(go);
        internal static void UnregisterGameObject(GameObject go) => s_GameObjects.Remove(go);
        internal static IEnumerable<GameObject> AllGameObjects() => s_GameObjects.ToArray().Where(g => !g.m_Destroyed);
        private static readonly Dictionary<Type, int> s_Order = new Dictionary<Type, int>();

        /// <summary>The Script Execution Order of the project settings: lower runs first (Update, LateUpdate, FixedUpdate, Start); default 0 or [DefaultExecutionOrder].</summary>
        public static void SetExecutionOrder(Type type, int order) => s_Order[type] = order;

        public static int ExecutionOrder(Type type)
        {
            if (s_Order.TryGetValue(type, out int o)) return o;
            var a = (DefaultExecutionOrder)Attribute.GetCustomAttribute(type, typeof(DefaultExecutionOrder), true);
            o = a?.order ?? 0;
            s_Order[type] = o;
            return o;
        }

        internal static void RegisterBehaviour(MonoBehaviour mb)
        {
            if (!s_BehaviourSet.Add(mb)) return;
            int order = ExecutionOrder(mb.GetType());
            int i = s_Behaviours.Count;
            while (i > 0 && ExecutionOrder(s_Behaviours[i - 1].GetType()) > order) i--;
            s_Behaviours.Insert(i, mb);
        }
        internal static void UnregisterBehaviour(MonoBehaviour mb) { if (s_BehaviourSet.Remove(mb)) s_Behaviours.Remove(mb); }
        internal static void RegisterScriptableObject(ScriptableObject so) => s_ScriptableObjects.Add(so);
        internal static void UnregisterScriptableObject(ScriptableObject so) => s_ScriptableObjects.Remove(so);
        internal static void QueueStart(MonoBehaviour mb) => s_StartQueue.Add(mb);

        internal static IEnumerable<GameObject> Roots(int sceneHandle)
            => s_GameObjects.Where(g => !g.m_Destroyed && g.m_Transform.m_Parent == null && g.m_SceneHandle == sceneHandle);

        internal static int RootSiblingIndex(GameObject go)
        {
            int i = 0;
            foreach (var g in s_GameObjects)
            {
                if (ReferenceEquals(g, go)) return i;
                if (!g.m_Destroyed && g.m_Transform.m_Parent == null && g.m_SceneHandle == go.m_SceneHandle) i++;
            }
            return -1;
        }

        internal static void SetRootSiblingIndex(GameObject go, int index)
        {
            var roots = Roots(go.m_SceneHandle).ToList();
            roots.Remove(go);
            index = Math.Max(0, Math.Min(index, roots.Count));
            s_GameObjects.Remove(go);
            int at = index < roots.Count ? s_GameObjects.IndexOf(roots[index]) : s_GameObjects.Count;
            s_GameObjects.Insert(at, go);
        }

        internal static void MoveRootToEnd(GameObject go)
        {
            if (s_GameObjects.Remove(go)) s_GameObjects.Add(go);
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject))
            {
                foreach (var g in AllGameObjects()) if (includeInactive || g.activeInHierarchy) yield return g;
                yield break;
            }
            bool components = type.IsInterface || typeof(Component).IsAssignableFrom(type) || type == typeof(Object);
            if (components)
                foreach (var g in AllGameObjects())
                {
                    if (!includeInactive && !g.activeInHierarchy) continue;
                    foreach (var c in g.m_Components.ToArray())
                        if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            if (type.IsInterface || typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
                foreach (var so in s_ScriptableObjects.ToArray())
                    if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
        }

        /// <summary>Every live ScriptableObject (Resources.FindObjectsOfTypeAll).</summary>
        internal static IEnumerable<ScriptableObject> ScriptableObjects => s_ScriptableObjects.ToArray();

        // ---- destruction ----
        internal static void QueueDestroy(Object obj, float delay) => s_DestroyQueue.Add((obj, Time.time + Math.Max(0f, delay)));

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            switch (obj)
            {
                case GameObject go: Lifecycle.DestroyGameObject(go); break;
                // A Transform passed to Destroy is left alone here with no message; Unity also
                // refuses to destroy a Transform, but it logs an error.
                case Transform _: break;
                case Component c: Lifecycle.DestroyComponent(c); break;
                case ScriptableObject so: so.DestroyStandIn(); break;
                default: obj.m_Destroyed = true; break;
            }
        }

        private static void RunDestroyQueue()
        {
            if (s_DestroyQueue.Count == 0) return;
            float now = Time.time;
            var due = s_DestroyQueue.Where(e => e.time <= now).ToList();
            s_DestroyQueue.RemoveAll(e => e.time <= now);
            foreach (var e in due) DestroyNow(e.obj);
        }

        // ---- hooks and async operations ----
        public static void AddFrameHook(Action hook, int order = 0)
        {
            if (hook == null || s_Hooks.Any(h => h.hook == hook)) return;
            s_Hooks.Add((hook, order));
            s_Hooks.Sort((a, b) => a.order.CompareTo(b.order));
        }
        public static void RemoveFrameHook(Action hook) => s_Hooks.RemoveAll(h => h.hook == hook);

        /// <summary>Completes op on a later frame (at least `frames` frames on), then runs onDone.</summary>
        internal static void CompleteLater(AsyncOperation op, int frames, Action onDone)
            => s_PendingOps.Add((op, Time.frameCount + Math.Max(1, frames), onDone));

        private static void RunPendingOps()
        {
            if (s_PendingOps.Count == 0) return;
            foreach (var p in s_PendingOps.ToArray())
            {
                if (Time.frameCount < p.frame) continue;
                if (p.op is AsyncOperation op && !op.allowSceneActivation && p.onDone != null && op.IsSceneLoad) { op.m_Progress = 0.9f; continue; }
                s_PendingOps.Remove(p);
                try { p.onDone?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
                AsyncOps.Complete(p.op);
            }
        }

        // ---- the frame ----
        public static void Frame()
        {
            InFrame = true;
            s_MainThread = Environment.CurrentManagedThreadId;
            try
            {
                Time.BeginFrame(FrameDelta);
                while (s_ThreadLogs.TryDequeue(out var log))
                {
                    try { Application.RaiseLog(log.Item1, log.Item2, log.Item3); } catch (Exception e) { Console.WriteLine("[Exception] in log handler: " + e); }
                }
                RunPendingOps();
                RunStarts();

                // FixedUpdate at the fixed step, as often as the scaled clock asks (at most a few per frame).
                s_FixedAccumulator += Time.deltaTime;
                int steps = 0;
                while (s_FixedAccumulator >= Time.fixedDeltaTime && steps < 5)
                {
                    s_FixedAccumulator -= Time.fixedDeltaTime;
                    Time.fixedTime += Time.fixedDeltaTime;
                    steps++;
                    foreach (var mb in s_Behaviours.ToArray())
                    {
                        if (!Alive(mb)) continue;
                        Lifecycle.ResolveUpdates(mb);
                        mb.m_Life.fixedUpdate?.Invoke();
                    }
                    Coroutines.Resume(WaitKind.FixedUpdate);
                }
                // Only five fixed steps run per frame here, and any time still owed after them is
                // dropped. Unity instead limits how far the clock catches up through
                // Time.maximumDeltaTime.
                if (steps == 5) s_FixedAccumulator = 0f;

                foreach (var mb in s_Behaviours.ToArray())
                {
                    if (!Alive(mb)) continue;
                    Lifecycle.ResolveUpdates(mb);
                    mb.m_Life.update?.Invoke();
                }

                Invokes.Run();
                Coroutines.Resume(WaitKind.NextFrame);

                foreach (var h in s_Hooks.ToArray())
                {
                    try { h.hook(); } catch (Exception e) { Debug.LogException(e); }
                }

                foreach (var mb in s_Behaviours.ToArray())
                {
                    if (!Alive(mb)) continue;
                    Lifecycle.ResolveUpdates(mb);
                    mb.m_Life.lateUpdate?.Invoke();
                }

                Coroutines.Resume(WaitKind.EndOfFrame);
                RunDestroyQueue();
            }
            finally { InFrame = false; }
        }

        private static bool Alive(MonoBehaviour mb) => !mb.m_Destroyed && mb.m_Life.started && mb.m_Life.enabledCalled;

        private static void RunStarts()
        {
            int guard = 0;
            while (s_StartQueue.Count > 0 && guard++ < 100)
            {
                var batch = s_StartQueue.OrderBy(mb => ExecutionOrder(mb.GetType())).ToArray();
                s_StartQueue.Clear();
                foreach (var mb in batch) Lifecycle.RunStart(mb);
            }
        }

        public static int RunFrames(int max)
        {
            int n = 0;
            while (n < max && !QuitRequested) { Frame(); n++; }
            return n;
        }

        /// <summary>Sends OnApplicationQuit to every live MonoBehaviour and raises Application.quitting.</summary>
        public static void Quit()
        {
            QuitRequested = true;
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed) Messages.Send(mb, "OnApplicationQuit");
            Application.RaiseQuitting();
            PlayerPrefs.Save();
        }

        /// <summary>Sends OnApplicationPause(paused) to every live MonoBehaviour.</summary>
        public static void Pause(bool paused)
        {
            foreach (var mb in s_Behaviours.ToArray()) if (!mb.m_Destroyed) Messages.Send(mb, "OnApplicationPause", paused);
        }

        /// <summary>Sends OnApplicationFocus(focused) to every live MonoBehaviour.</summary>
        public static void Focus(bool focused)
        {
            Application.RaiseFocus(focused);
            foreach (var mb in s_Behaviours.ToArray()) if (!mb.m_Destroyed) Messages.Send(mb, "OnApplicationFocus", focused);
        }

        /// <summary>Sends Application.lowMemory.</summary>
        public static void LowMemory() => Application.RaiseLowMemory();

        /// <summary>Destroys every object, clears scenes, time and in-memory PlayerPrefs (a fresh start).</summary>
        public static void Reset()
        {
            foreach (var go in s_GameObjects.ToArray()) if (!go.m_Destroyed && go.m_Transform.m_Parent == null) Lifecycle.DestroyGameObject(go);
            foreach (var so in s_ScriptableObjects.ToArray()) so.DestroyStandIn();
            s_GameObjects.Clear(); s_Behaviours.Clear(); s_BehaviourSet.Clear(); s_StartQueue.Clear(); s_DestroyQueue.Clear(); s_ScriptableObjects.Clear(); s_PendingOps.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            s_FixedAccumulator = 0f;
            QuitRequested = false;
            Time.ResetClock();
            SceneManager.ResetScenes();
            PlayerPrefs.ResetInMemory();
            Resources.ClearCache();
        }
    }

    /// <summary>Hooks for other stand-ins to finish AsyncOperations (AssetBundleCreateRequest, UnityWebRequestAsyncOperation, ...).</summary>
    public static class AsyncOps
    {
        public static void SetProgress(AsyncOperation op, float progress) => op.m_Progress = progress;

        /// <summary>Marks op done now (progress 1) and raises its completed event.</summary>
        public static void Complete(AsyncOperation op)
        {
            if (op == null || op.m_IsDone) return;
            op.m_Progress = 1f;
            op.m_IsDone = true;
            op.InvokeCompleted();
        }

        /// <summary>Completes op on a later frame of the loop (after `frames` frames), first running onDone (e.g. to set the result).</summary>
        public static void CompleteAfterFrames(AsyncOperation op, int frames = 1, Action onDone = null) => Engine.CompleteLater(op, frames, onDone);
    }
}
