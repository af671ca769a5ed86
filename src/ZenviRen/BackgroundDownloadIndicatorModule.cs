/*
 * Shows a download-progress indicator that stays across scene loads. On registration the injection
 * helper fills the text and root fields from the prefab's scene objects, and root is marked to
 * survive scene changes. DownloadProgress messages rewrite the percentage text, and
 * VisibleIndicatorMessage switches root on or off. Unregistering clears the injected fields and
 * destroys root.
 */
using Melvezo;
using static IxmeZa.InjectionHelper;
using PrefabAttribute = IxmeZa.InjectionHelper.PrefabAttribute;
using SceneObjectAttribute = IxmeZa.InjectionHelper.SceneObjectAttribute;
using ZenviRen.AssetBundle;
using UnityEngine;
using UnityEngine.UI;
using IxmeZa;
using ZenviRen.Localization;

namespace ZenviRen
{
    [PrefabAttribute(prefabPath: "Prefabs/UI/BackgroundDownloadIndicator", instanceName: "BackgroundDownloadIndicator")]
    class BackgroundDownloadIndicatorModule : Module
    {
        private InjectionHelper injection = new InjectionHelper();

        [SceneObjectAttribute(path: "BackgroundDownloadIndicator/ProgressText")]
        Text progressText;

        [SceneObjectAttribute("BackgroundDownloadIndicator")]
        GameObject root;

        public class VisibleIndicatorMessage : MessageBase
        {
            public bool Visible;
        }

        public override void OnRegistered()
        {
            injection.Fill(this);
            UnityEngine.Object.DontDestroyOnLoad(root);
        }

        public override void OnUnregistering()
        {
            injection.Clear(this);
            root.DestroySelf();
        }

        [Handler]
        void OnHandle(AssetBundleModule.DownloadProgress msg)
        {
            // The result is rounded to a whole number, so 30 of 120 gives 25 and prints "25%". The
            // "###" format writes no digits for zero, so zero progress shows only "%".
            progressText.CheckDefaultFont().text = $"{msg.DownloadedSize * 100f / msg.TotalSize:###}%";
        }

        [Handler]
        void OnHandle(VisibleIndicatorMessage msg)
        {
            root.SetActive(msg.Visible);
        }
    }
}
