// Stands in for the Tapjoy ads SDK (TapjoyUnity): plain; keeps what it is told, tracks nothing outward, and never has an ad to show.
using System;
using System.Collections.Generic;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static bool IsConnected { get; private set; }
        public static int UserLevel { get; private set; } = -1;
        public static readonly Dictionary<int, string> CohortVariables = new Dictionary<int, string>();
        public static readonly List<string> TrackedEvents = new List<string>();

        /// <summary>
        /// Connected at once here; Tapjoy connects asynchronously and sets IsConnected only after
        /// success.
        /// </summary>
        public static void Connect() => IsConnected = true;
        public static void Connect(string sdkKey) => IsConnected = true;
        public static void SetUserLevel(int userLevel) => UserLevel = userLevel;
        public static void SetUserCohortVariable(int variableIndex, string value) => CohortVariables[variableIndex] = value;
        public static void TrackEvent(string category, string name, long value) => TrackedEvents.Add(category + "/" + name + "=" + value);
        public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId) => TrackedEvents.Add("purchase/" + productId);
    }

    /// <summary>An ad placement; its content never becomes ready here.</summary>
    public class TJPlacement
    {
        public delegate void OnContentReadyHandler(TJPlacement placement);
        public delegate void OnPurchaseRequestHandler(TJPlacement placement, TJActionRequest request, string productId);
        public static event OnContentReadyHandler OnContentReady;
        public static event OnPurchaseRequestHandler OnPurchaseRequest;

        readonly string name;
        TJPlacement(string name) { this.name = name; }

        public static TJPlacement CreatePlacement(string placementName) => new TJPlacement(placementName);
        public string GetName() => name;
        /// <summary>
        /// Always false in this stub; in Tapjoy it becomes true once requested content has loaded.
        /// </summary>
        public bool IsContentReady() => false;
        public bool IsContentAvailable() => false;
        /// <summary>
        /// Does nothing here, so content never arrives; Tapjoy fetches the placement's content.
        /// </summary>
        public void RequestContent() { }
        /// <summary>
        /// Shows nothing here; Tapjoy displays the loaded content.
        /// </summary>
        public void ShowContent() { }
    }

    public class TJActionRequest
    {
        public string requestId;
        public string token;
        public void Completed() { }
        public void Cancelled() { }
    }

    /// <summary>Answers the SDK's questions to the game; the game overrides what it supplies.</summary>
    public abstract class TapjoyRuntimeCallbacks
    {
        public virtual string GetFyberUserId() => null;
    }
}

namespace TapjoyUnity.Internal
{
    public static class ApiBindingAndroid
    {
        public static bool Installed { get; private set; }
        public static void Install() => Installed = true;
    }
}

namespace TapjoyUnity.Internal.UnityCompat
{
    /// <summary>A scene as the SDK sees it.</summary>
    public class SceneCompat
    {
        public readonly object Scene;
        public readonly bool IsValid;
        public readonly int BuildIndex;
        public readonly string Name, Path;
        public SceneCompat(object scene, bool isValid, int buildIndex, string name, string path)
        { Scene = scene; IsValid = isValid; BuildIndex = buildIndex; Name = name; Path = path; }
    }

    /// <summary>What the SDK is given of the engine: scene queries and scene events.</summary>
    public static class UnityDependency
    {
        public static Func<int> sceneCount;
        public static Func<SceneCompat> GetActiveScene;
        public static Func<int, SceneCompat> GetSceneAt;
        public static Func<object, string> ToJson;
        public static SceneCompat ActiveScene { get; private set; }

        public static void OnActiveSceneChanged(SceneCompat oldScene, SceneCompat newScene) => ActiveScene = newScene;
        public static void OnSceneLoaded(SceneCompat scene, int mode) { }
        public static void OnSceneUnloaded(SceneCompat scene) { }
    }
}
