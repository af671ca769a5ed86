// Stand-in for the Unity player: builds the first scene ("StartScene") with the objects that the scripts look up by name,
// then runs frames as Unity does until the frame count is reached or Application.Quit is called.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

namespace UnityStandIn
{
    public static class Player
    {
        public static int Main(string[] args)
        {
            int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
            if (StartScene.Script("SplashLoader") is not Type splash || !typeof(MonoBehaviour).IsAssignableFrom(splash))
            {
                Console.WriteLine("[Player] boot: the build has no SplashLoader component (SplashLoader.cs is left out): the start stops before the splash");
                return 1;
            }
            StartScene.Build();
            int ran = RunPaced(frames);
            Console.WriteLine($"[Player] stopped after {ran} frames");
            Console.WriteLine("[Player] boot: " + Boot.Progress());
            Engine.Quit();
            return 0;
        }

        /// <summary>Runs frames as the Unity player does: held to Application.targetFrameRate when one is set, so wall-clock waits and
        /// network replies (BestHTTP, the game connection) keep pace with the frames; unset, frames run back to back.</summary>
        static int RunPaced(int max)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            double due = 0;
            int n = 0;
            while (n < max && !Engine.QuitRequested)
            {
                Engine.Frame();
                n++;
                int rate = Application.targetFrameRate;
                double now = clock.Elapsed.TotalSeconds;
                due = rate > 0 ? Math.Max(due + 1.0 / rate, now - 1.0 / rate) : now;
                if (due > now) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(due - now));
            }
            return n;
        }
    }

    /// <summary>How far the start got: the steps of the start chain that have happened, in order.</summary>
    public static class Boot
    {
        public static string Progress()
        {
            var steps = new System.Collections.Generic.List<string> { "SplashLoader" };
            var execution = GameObject.Find("Execution");
            if (GameObject.Find("FirstAwake") != null || execution != null) steps.Add("FirstAwake");
            var initial = execution != null ? execution.GetComponent(StartScene.Script("Melvezo.InitialExecution")) : null;
            if (initial == null) return string.Join(" -> ", steps);
            steps.Add("InitialExecution");
            var bootstrap = initial.GetType().GetField("bootstrap", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(initial);
            if (bootstrap == null) return string.Join(" -> ", steps) + " (no bootstrap \"" + initial.GetType().GetField("BootstrapName")?.GetValue(initial) + "\")";
            steps.Add(bootstrap.GetType().Name);
            // The modules of the chain, as far as they are registered (GameSystem.FindModule by type name).
            var find = StartScene.Script("Melvezo.GameSystem")?.GetMethod("FindModule", new[] { typeof(string) });
            foreach (var module in new[] { "MVStateModule", "StartSceneModule", "SoundModule", "SceneTransition", "DebugInfoCanvasController", "LoginModule", "NoticeBoardModule", "RPCModule", "MainUIModule", "JoinBattleLineModule", "ComicsBookModule", "RegistrationSceneModule", "MainMenuModule" })
            {
                object found = null;
                try { found = find?.Invoke(null, new object[] { module }); } catch (Exception) { }
                if (found != null) steps.Add(module == "MVStateModule" ? module + "(" + found.GetType().GetProperty("CurrentState")?.GetValue(found) + ")" : module);
            }
            return string.Join(" -> ", steps) + "; scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        }
    }

    /// <summary>The first scene: its objects as the scripts look them up (the scene file itself is not written).</summary>
    public static class StartScene
    {
        public static GameObject Build()
        {
            // The project's script execution order: the framework's first and last components run around all others.
            Engine.SetExecutionOrder(Script("Melvezo.InitialExecution"), -1000);
            Engine.SetExecutionOrder(Script("Melvezo.LastExecution"), 1000);

            // The vendor plug-ins' prefabs under Resources (the Tapjoy SDK's object) are not scene objects: made here, empty.
            if (!providing)
            {
                providing = true;
                ResourceProviders.Add((path, type) => path == "Prefabs/TapjoyUnity" && (type == typeof(GameObject) || type == typeof(UnityEngine.Object)) ? TapjoyPrefab() : null);
                // The additive scenes "DebugInfo" (the debug overlay the start loads) and "MainUI" (the bottom menu and the tutorial
                // canvas, loaded once the bundles are ready): the objects their controllers look up.
                Engine.SceneBuilding += scene => { if (scene.name == "DebugInfo") DebugInfoScene(); else if (scene.name == "MainUI") MainUIScene(); };
            }

            var eventSystem = new GameObject("EventSystem");
            eventSystem.AddComponent<UnityEngine.EventSystems.EventSystem>();
            eventSystem.AddComponent(Script("ZenviRen.MVStandaloneInputModule") ?? typeof(UnityEngine.EventSystems.StandaloneInputModule));

            var root = new GameObject("StartScene");
            var canvas = Child(root, "StartSceneCanvas");
            Child(Child(canvas, "Background"), "Image").AddComponent<UnityEngine.UI.Image>();
            Child(Child(Child(canvas, "Contents"), "Background"), "Image").AddComponent<UnityEngine.UI.Image>();
            Child(Child(canvas, "Info"), "InfoText").AddComponent<UnityEngine.UI.Text>();
            // The scene's script is attached by its class name, as the scene file names it.
            Child(root, "SplashLoader").AddComponent(Script("SplashLoader") ?? throw new InvalidOperationException("No script class SplashLoader"));
            return root;
        }

        static void DebugInfoScene()
        {
            var canvas = new GameObject("DebugInfoCanvas");
            canvas.AddComponent<Canvas>();
            foreach (var text in new[] { "ConstText", "FPSText", "IPText", "BuildTimeText" }) Child(canvas, text).AddComponent<UnityEngine.UI.Text>();
            Child(Child(Child(canvas, "LogScrollView"), "Content"), "LogText").AddComponent<UnityEngine.UI.Text>();
        }

        static void MainUIScene()
        {
            var menu = Child(new GameObject("MainUILayoutCanvas", typeof(Canvas)), "BottomMainMenu");
            Child(menu, "Normal");
            menu.AddComponent<Animator>();
            menu.AddComponent(Script("ZenviRen.UI.StatusSelector"));
            menu.AddComponent(Script("ZenviRen.UI.MainMenu.BottomMainMenu"));
            // The tutorial canvas holds the TutorialBehaviour; its parts go into the behaviour's serialized fields before it wakes, as
            // the scene file sets them: a part per field, named by it ("xObj", "xRoot" and "x" are one part).
            var tutorialCanvas = new GameObject("UITutorialCanvas", typeof(Canvas));
            tutorialCanvas.SetActive(false);
            var tutorial = tutorialCanvas.AddComponent(Script("ZenviRen.TutorialBehaviour"));
            foreach (var field in tutorial.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.IsDefined(typeof(SerializeField), false)))
            {
                var name = Regex.Replace(field.Name, "(Obj|Root)$", "");
                var part = tutorialCanvas.transform.Find(name)?.gameObject ?? Child(tutorialCanvas, name);
                field.SetValue(tutorial, field.FieldType == typeof(GameObject) ? part : part.GetComponent(field.FieldType) ?? part.AddComponent(field.FieldType));
            }
            // The spot and the dims around it, which Spotlight.Initialize finds by name.
            foreach (var dim in new[] { "Target", "Bottom-Left Dim", "Left-Top Dim", "Top-Right Dim", "Right-Bottom Dim" }) Child(tutorialCanvas.transform.Find("spotlight").gameObject, dim).AddComponent<RectTransform>();
            tutorialCanvas.SetActive(true);
        }

        static bool providing;
        static GameObject tapjoyPrefab;

        static GameObject TapjoyPrefab()
        {
            if (tapjoyPrefab == null)
            {
                tapjoyPrefab = new GameObject("TapjoyUnity");
                UnityEngine.Object.DontDestroyOnLoad(tapjoyPrefab);
            }
            return tapjoyPrefab;
        }

        public static Type Script(string name) => Type.GetType(name + ", Assembly-CSharp");

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
