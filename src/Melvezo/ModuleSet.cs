/*
 * Groups modules registered through GameSystem so that they can be unregistered together.
 * Instances and dynamically registered names are tracked in separate lists. UnregisterAll releases
 * each list in reverse order of registration.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public class ModuleSet   
    {
       [MethodImpl(MethodImplOptions.NoInlining)]
        public void Register(IModule module)
        {
            this.Modules.Add(module);

            GameSystem.RegisterModule(module, ModulePriority.Default);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IModule Register(string moduleName)
        {
            // The name is recorded only when a module comes back, so UnregisterAll never passes a
            // name whose registration returned null.
            IModule module = GameSystem.DynamicRegisterModule(moduleName, ModulePriority.Default);
            if (module != null)
            {
                this.ModuleNames.Add(moduleName);
            }

            return module;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnregisterAll()
        {
            // Modules are released newest first, and before any name-registered module.
            for (int i = Modules.Count - 1; 0 <= i; --i)
            {
                GameSystem.UnregisterModule(Modules[i]);
            }

            Modules.Clear();

            for (int i = ModuleNames.Count - 1; 0 <= i; --i)
            {
                GameSystem.DynamicUnregisterModule(ModuleNames[i]);
            }

            ModuleNames.Clear();
        }

        public List<IModule> Modules = new List<IModule>();

        public List<string> ModuleNames = new List<string>();
    }
}
