/*
 * Works out a developer name and uses it to find per-developer code by naming convention. In the
 * editor the name comes from EditorOnlyVariables.DevelopName or else the device name; in a build
 * it comes from the BuildDeveloperName config entry or else the BuildHost entry. RegisterDevModule
 * creates and registers modules named name + "DevModule" and, once the runtime assembly is
 * initialized, name + "RuntimeDevModule"; ExecuteScratchCode calls ScratchCode on the editor type
 * name + "Menu".
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Melvezo
{
    public class PersonalDev
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDevModule()
        {
            string name = InferDeveloperName();

            IModule mod;

            var assemblyModuleName = name + "DevModule";
            // A missing module is not an error: a null result from the catalog just skips
            // registration.
            mod = GameSystem.AssemblyCatalog.Create<IModule>(assemblyModuleName);
            if (mod != null) {
                GameSystem.RegisterModule(mod);
            }

            if (GameSystem.RuntimeAssembly.IsInitialized) {
                var runtimeModuleName = name + "RuntimeDevModule";
                mod = GameSystem.RuntimeAssembly.Catalog.Create<IModule>(runtimeModuleName);
                if (mod != null) {
                    GameSystem.RegisterModule(mod);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsModeFor(string name)
        {
            return InferDeveloperName() == name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string InferDeveloperName()
        {
            string name;

            if (UnityEngine.Application.isEditor)
            {
                name = EditorOnlyVariables.DevelopName;
                if (!name.IsNullOrEmpty())
                {
                    return name;
                }

                return ExtractUserNameFromHostName(SystemInfo.deviceName);
            }

            // Outside the editor the device name is never consulted; the name has to be present in
            // the config.
            name = GameSystem.Config["BuildDeveloperName"];

            if (!name.IsNullOrEmpty())
            {
                return name;
            }

            var buildHost = GameSystem.Config["BuildHost"];
            if (buildHost.IsNullOrEmpty())
            {
                // With neither entry set, whatever BuildDeveloperName returned is passed back
                // unchanged.
                return name;
            }

            name = ExtractUserNameFromHostName(buildHost);
            return name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExtractUserNameFromHostName(string hostName)
        {
            // Takes the first run of letters, digits and underscores and capitalizes only its
            // first letter: "dev-box.local" matches "dev" and becomes "Dev"; a result shorter than
            // two characters yields an empty string.
            var matcher = new Regex(@"[a-zA-Z0-9_]+");
            var m = matcher.Match(hostName);
            if (m.Success)
                hostName = m.Value;

            if (hostName.Length < 2)
                return string.Empty;

            return char.ToUpper(hostName[0]) + hostName.ToLower().Substring(1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExecuteScratchCode()
        {
            var name = InferDeveloperName();

            var typename = name + "Menu";
            Type t = UnityAssembly.EditorScript.GetType(typename);
            if (null == t) {
                Debug.LogError("PersonalDev.ExecuteScratchCode(): No such class: " + typename);
                return;
            }

            // GetMethod by name alone finds public methods, and Invoke with a null target and no
            // arguments requires ScratchCode to be static and parameterless.
            var m = t.GetMethod("ScratchCode");
            if (null == m)
            {
                Debug.LogError("PersonalDev.ExecuteScratchCode(): Can't find the ScratchCode() method.");
                return;
            }

            m.Invoke(null, null);
        }
    }
}
