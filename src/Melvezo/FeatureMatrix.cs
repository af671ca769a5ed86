/*
 * Looks up a per-feature option in a nested table loaded once from bundled encoded JSON. The table
 * is keyed first by feature name and then by the value of the "FeatureMatrix" config entry. Get
 * lazily caches both the config and the table on first use, and Get<T> and SetFeatureButtonState
 * both read through it. A null name, an unknown feature or a missing config column gives None.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using static ZenviRen.UnlockMessage;
using UnityEngine;
using UnityEngine.UI;

namespace Melvezo
{
    public static class FeatureMatrix
    {
        /// <summary>
        /// A feature read as an on/off action (cast from Get's result).
        /// </summary>
        public enum ActionType
        {
            ENABLE = FeatureOption.Enable,
            DISABLE = FeatureOption.Disable,
            HIDE = FeatureOption.Hide,
            NONE = FeatureOption.None,
        }

        /// <summary>
        /// A feature read as a phase switch (cast from Get's result): enabled means the second phase.
        /// </summary>
        public enum State
        {
            SecondPhase = FeatureOption.Enable,
            FirstPhase = FeatureOption.Disable,
            None = FeatureOption.None,
        }

        /// <summary>
        /// Outer key is the feature name, inner key is the config's "FeatureMatrix" value, and the
        /// inner value is a FeatureOption member name as text.
        /// </summary>
        static Dictionary<string, Dictionary<string, string>> data;
        static Config config;

        public static FeatureOption Get(string featureName)
        {
            if (config == null)
                config = GameSystem.Config;
            // If loading returns null, data stays null and loading is tried again on the next
            // call, with every lookup giving None meanwhile.
            if (data == null)
            {
                data = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<string, Dictionary<string, string>>>("Data/FeatureMatrixData");
            }

            if (data != null &&
                featureName != null &&
                data.TryGetValue(featureName, out var featureMatrix))
            {
                // The config value picks which column of the feature's row applies, for example a
                // row holding "Hide" under that value.
                var platform = config.Get("FeatureMatrix");
                if (featureMatrix.TryGetValue(platform, out var state))
                {
                    // Enum.Parse is case-sensitive: "Hide" gives FeatureOption.Hide, but a string
                    // that names no member throws instead of giving None.
                    return (FeatureOption)System.Enum.Parse(typeof(FeatureOption), state);
                }

                return FeatureOption.None;
            }
            
            return FeatureOption.None;
        }

        /// <summary>
        /// Get read as T: for bool, true only when the feature is Enable.
        /// </summary>
        public static T Get<T>(string featureName)
        {
            var option = Get(featureName);
            if (typeof(T) == typeof(bool))
                return (T)(object)(option == FeatureOption.Enable);
            // Any other T is an unboxing cast of the boxed FeatureOption, so T must be a type that
            // cast accepts.
            return (T)(object)option;
        }
        
        public static void SetFeatureButtonState(string featureName, GameObject menu)
        {
            // Get runs even when menu is null, so the table is still loaded.
            var hide = Get(featureName);

            if (menu != null)
            {
                // Only the first Button found under the menu is switched on or off.
                Button button = menu.GetComponentInChildren<Button>();
                // Enable shows the menu, makes it clickable and dispatches FeatureHideCall. Hide
                // only deactivates the menu. Disable shows it but makes it unclickable. None only
                // dispatches FeatureHideCall and leaves the menu's active state and button
                // untouched.
                switch (hide)
                {
                    case FeatureOption.Enable:
                        menu.SetActive(true);
                        if (button != null)
                        {
                            button.interactable = true;
                        }
                        FeatureHideCall msg = new FeatureHideCall();
                        msg.FeatureKey = featureName;
                        msg.FeatureObject = menu;
                        msg.Dispatch();
                        break;
                    case FeatureOption.Hide:
                        menu.SetActive(false);
                        break;
                    case FeatureOption.Disable:
                        menu.SetActive(true);
                        if (button != null)
                        {
                            button.interactable = false;
                        }
                        break;
                    case FeatureOption.None:
                        FeatureHideCall msg2 = new FeatureHideCall();
                        msg2.FeatureKey = featureName;
                        msg2.FeatureObject = menu;
                        msg2.Dispatch();
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
