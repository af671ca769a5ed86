// Stand-in for the Unity player: builds the first scene ("StartScene") with the objects that the scripts look up by name,
// then runs frames as Unity does until the frame count is reached or Application.Quit is called.
using System;
using UnityEngine;

namespace UnityStandIn
{
    public static class Player
    {
        public static int Main(string[] args)
        {
            int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
            StartScene.Build();
            int ran = Engine.RunFrames(frames);
            Engine.Quit();
            Console.WriteLine($"[Player] stopped after {ran} frames");
            return 0;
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

        public static Type Script(string name) => Type.GetType(name + ", Assembly-CSharp");

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
