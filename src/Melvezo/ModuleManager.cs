/*
 * Keeps a list of IModule entries ordered by priority, plus a second list for modules that also
 * implement ILateUpdate, and runs their per-frame callbacks. Add and Remove call the module's
 * registration hooks, but Remove only flags an entry with WaitToRemove. Every lookup and update
 * pass skips flagged entries, and RemoveUnregisteredModules drops them at the end of a pass or in
 * Cleanup(true). Each pass wraps its loop in BeginUpdate and EndUpdate, which reset and then act
 * on the shared moduleListModified and checkUnregistered flags, so a module can add or remove
 * modules from inside its own callback. An exception ends the rest of the pass and goes to
 * HandleExceptionOnUpdate through the curModule or curLateModule field.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Melvezo
{
    public class ModuleManager
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(IModule module, int priority)
        {
            // Duplicates are judged by exact runtime type, and entries waiting for removal do not
            // count. So a module of a type that was removed earlier in the same frame can be added
            // again before the purge.
            if (Find(module.GetType()) != null)
            {
                Debug.LogWarningFormat("ModuleManager.Add() can't add duplicated module: " + module.GetType().Name);
                return;
            }

            AddModule(module, priority);
            // The late-update entry takes its order from the module's own LateUpdatePriority, not
            // from the priority argument, and it is added only if the module implements
            // ILateUpdate.
            AddLateUpdateModule(module);

            moduleListModified = true;

            try
            {
                // OnRegistered runs after the entry is already in both lists, so the module can
                // find itself through Find. If the hook throws, the exception is logged and the
                // registration stays in place.
                module.OnRegistered();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Remove(IModule module)
        {
            int index = FindIndex(module);

            // A second Remove of the same module returns false while the first removal is still
            // waiting for the purge, so OnUnregistering runs only once per registration.
            if (index == -1) return false;
            if (Modules[index].WaitToRemove) return false;

            try
            {
                // The hook runs while the module is still findable. If it throws, the exception is
                // logged and the removal still goes ahead.
                module.OnUnregistering();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            RemoveLateUpdateModule(module);
            RemoveModule(module);

            moduleListModified = true;

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TModule Find<TModule>() where TModule : class, IModule
        {
            // Returns the first non-removed entry in list order that casts to TModule, so
            // subclasses and implemented interfaces match as well.
            for (int i = 0; i < Modules.Count; ++i)
            {
                ModuleInfo info = Modules[i];

                TModule module = info.Module as TModule;

                if (module != null && info.WaitToRemove == false)
                {
                    return module;
                }
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IModule Find(Type type)
        {
            for (int i = 0; i < Modules.Count; ++i)
            {
                ModuleInfo info = Modules[i];

                // Unlike the generic overload, this needs an exact type match, so a derived module
                // is not returned for its base type.
                if (info.Module.GetType() == type && info.WaitToRemove == false)
                {
                    return info.Module;
                }
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IModule Find(string typeName)
        {
            for (int i = 0; i < Modules.Count; ++i)
            {
                ModuleInfo info = Modules[i];

                var type = info.Module.GetType();

                // Either the short type name or the namespace-qualified name matches, and the
                // first non-removed entry in list order wins.
                if ((type.Name == typeName || type.FullName == typeName) && info.WaitToRemove == false)
                {
                    return info.Module;
                }
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update()
        {
            BeginUpdate();

            try
            {
                for (int i = 0; i < Modules.Count; ++i)
                {
                    this.curModule = Modules[i];

                    // Hitting an entry that is waiting for removal sets checkUnregistered, so
                    // EndUpdate purges it. This is how a Remove made outside a pass gets cleaned
                    // up on the next pass.
                    if (curModule.WaitToRemove)
                    {
                        checkUnregistered = true;
                        continue;
                    }

                    BeginProfile(curModule.ModuleName);
                    curModule.Module.Update();
                    EndProfile();

                    // Update 도중 호앨띨 수 있다.
                    if (moduleListModified)
                    {
                        // The callback may have added modules, and an insert ahead of the current
                        // entry shifts its index. Finding the current module again puts i back on
                        // it, so ++i moves on to the true next entry. Removal only flags entries,
                        // so it never shifts indices.
                        i = FindIndex(curModule.Module);
                        moduleListModified = false;
                        checkUnregistered = true;
                    }
                }
            }
            catch (Exception e)
            {
                // The catch wraps the whole loop, so after one module throws, the modules after it
                // get no callback in this pass. EndUpdate still runs.
                HandleExceptionOnUpdate(e);
            }

            EndUpdate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixedUpdate()
        {
            BeginUpdate();

            try
            {
                for (int i = 0; i < Modules.Count; ++i)
                {
                    curModule = Modules[i];

                    if (curModule.WaitToRemove)
                    {
                        checkUnregistered = true;
                        continue;
                    }

                    BeginProfile(curModule.ModuleName);
                    curModule.Module.FixedUpdate();
                    EndProfile();

                    // Update 도중 호앨띨 수 있다.
                    if (moduleListModified)
                    {
                        i = FindIndex(curModule.Module);
                        moduleListModified = false;
                        checkUnregistered = true;
                    }
                }
            }
            catch (Exception e)
            {
                HandleExceptionOnUpdate(e);
            }

            EndUpdate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LastUpdate()
        {
            BeginUpdate();

            try
            {
                // The last pass runs in reverse list order. After a list change, i is set back to
                // the current module and --i continues with the entry before it.
                for (int i = Modules.Count - 1; 0 <= i; --i)
                {
                    this.curModule = Modules[i];

                    if (curModule.WaitToRemove)
                    {
                        checkUnregistered = true;
                        continue;
                    }

                    BeginProfile(curModule.ModuleName);
                    curModule.Module.LastUpdate();
                    EndProfile();

                    // Update 도중 호앨띨 수 있다.
                    if (moduleListModified)
                    {
                        i = FindIndex(curModule.Module);
                        moduleListModified = false;
                        checkUnregistered = true;
                    }
                }
            }
            catch (Exception e)
            {
                HandleExceptionOnUpdate(e);
            }

            EndUpdate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LateUpdate()
        {
            BeginUpdate();

            try
            {
                // This loop walks LateUpdateModules in its own LateUpdatePriority order, not the
                // order of Modules.
                for (int i = 0; i < LateUpdateModules.Count; ++i)
                {
                    curLateModule = LateUpdateModules[i];

                    if (curLateModule.WaitToRemove)
                    {
                        checkUnregistered = true;
                        continue;
                    }

                    BeginProfile(curLateModule.ModuleName);
                    curLateModule.Module.LateUpdate();
                    EndProfile();

                    // Update 도중 호앨띨 수 있다.
                    if (moduleListModified)
                    {
                        // The index found here is in LateUpdateModules, which is the list this
                        // loop walks.
                        i = FindIndex(curLateModule.Module);
                        moduleListModified = false;
                        checkUnregistered = true;
                    }
                }
            }
            catch (Exception e)
            {
                HandleExceptionOnUpdate(e);
            }

            EndUpdate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Cleanup(bool force = false)
        {
            // With force, every active module gets OnUnregistering through Remove, then the purge
            // runs. Remove only flags entries and never shortens the list, so the forward index
            // stays valid. Without force, both lists are emptied and no hook is called.
            if (force)
            {
                for (int i = 0; i < Modules.Count; ++i)
                {
                    ModuleInfo info = Modules[i];
                    if (info.WaitToRemove == false)
                    {
                        Remove(info.Module);
                    }
                }

                RemoveUnregisteredModules();
            }
            else
            {
                Modules.Clear();
                LateUpdateModules.Clear();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FindIndex(IModule module)
        {
            for (int i = 0; i < Modules.Count; ++i)
            {
                ModuleInfo info = Modules[i];
                if (info.Module == module)
                {
                    return i;
                }
            }

            return -1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FindIndex(ILateUpdate module)
        {
            for (int i = 0; i < LateUpdateModules.Count; ++i)
            {
                LateUpdateModuleInfo info = LateUpdateModules[i];
                if (info.Module == module)
                {
                    return i;
                }
            }

            return -1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveUnregisteredModules()
        {
            // This is the only place where entries leave the lists apart from Cleanup(false). The
            // late-update entry of a removed module is flagged separately, so both lists are
            // filtered.
            Modules.RemoveAll(m => m.WaitToRemove);
            LateUpdateModules.RemoveAll(m => m.WaitToRemove);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddModule(IModule module, int priority)
        {
            ModuleInfo info = new ModuleInfo();
            info.Module = module;
            info.ModuleName = module.GetType().Name;
            info.Priority = priority;

            // The priority is copied into a local that the predicate captures when it is passed to
            // InsertOrAdd.
            int modulePriority = priority;

            // InsertOrAdd is given a predicate that matches entries with a higher priority than
            // the new one.
            ListExtMethod.InsertOrAdd(Modules, info, m => m.Priority > modulePriority);

            moduleListModified = true; 
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddLateUpdateModule(object module)
        {
            ILateUpdate lateModule = module as ILateUpdate;
            if (lateModule == null)
            {
                return;
            }

            var info = new LateUpdateModuleInfo();
            info.Module = lateModule;
            info.ModuleName = module.GetType().Name;
            info.Priority = lateModule.LateUpdatePriority;

            ListExtMethod.InsertOrAdd(LateUpdateModules, info, m => m.Priority > info.Priority);

            moduleListModified = true; 
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveModule(IModule module)
        {
            for (int i = 0; i < Modules.Count; ++i)
            {
                ModuleInfo info = Modules[i];
                if (info.Module == module)
                {
                    // ModuleInfo is a class, so setting the flag on the local reference changes
                    // the entry stored in the list.
                    info.WaitToRemove = true;
                    moduleListModified = true; 
                    return;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveLateUpdateModule(object module)
        {
            ILateUpdate lateModule = module as ILateUpdate;

            if (lateModule == null)
            {
                return;
            }

            for (int i = 0; i < LateUpdateModules.Count; ++i)
            {
                var info = LateUpdateModules[i];
                // Entries are matched by reference.
                if (info.Module == module)
                {
                    info.WaitToRemove = true;
                    moduleListModified = true; 
                    return;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginUpdate()
        {
            // Changes made before the pass are cleared here, so only changes made during the pass
            // trigger re-indexing or a purge.
            this.moduleListModified = false;
            this.checkUnregistered = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EndUpdate()
        {
            // The current-entry fields are cleared so that a later exception is not blamed on a
            // module from a finished pass.
            this.curModule = null;
            this.curLateModule = null;

            if (checkUnregistered)
            {
                this.RemoveUnregisteredModules();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginProfile(string sectionName)
        {
            if (UseProfiler)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EndProfile()
        {
            if (UseProfiler)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleExceptionOnUpdate(Exception e)
        {
            // 그리고 모듈 하나가 치명적 결함을 발생하고 Unregister되면 게임을 진행할 수가 없다.
            // 에디터 모드가 아니면 예외를 처리하도록 수정하다.

            Debug.LogException(e);
            
            // Closes the profile section opened for the module that threw, since its own
            // EndProfile call was skipped.
            EndProfile();

            // Outside editing mode the exception is only logged, and a module that keeps throwing
            // is never flagged for removal.
            if (!ApplicationEx.IsEditingMode)
            {
                return;
            }

            if (curLateModule != null)
            {
                curLateModule.ExceptionCount++;

                // The 101st exception from the same entry flags it. This flag is set directly, so
                // OnUnregistering is not called. Only the entry in the list being walked is
                // flagged, so a module dropped from LateUpdateModules this way can still get its
                // other callbacks.
                if (100 < curLateModule.ExceptionCount)
                {
                    curLateModule.WaitToRemove = true;
                    Debug.LogError("ModuleManager.AddExceptionCount(): Too many exception. Module unregistered: " + curLateModule.Module.GetType());
                }
            }

            if (curModule != null)
            {
                curModule.ExceptionCount++;

                if (100 < curModule.ExceptionCount)
                {
                    curModule.WaitToRemove = true;
                    Debug.LogError("ModuleManager.AddExceptionCount(): Too many exception. Module unregistered: " + curModule.Module.GetType());
                }
            }
        }

        /// <summary>
        /// Entry in Modules. WaitToRemove hides it from lookups and update passes until the next
        /// purge. ExceptionCount builds up across frames for the life of the entry.
        /// </summary>
        public class ModuleInfo
        {
            public IModule Module;
            public string ModuleName;
            public int Priority;
            public bool WaitToRemove;
            public int ExceptionCount;
        }

        /// <summary>
        /// Entry in LateUpdateModules. Its flags are independent of the matching ModuleInfo, and
        /// Priority comes from LateUpdatePriority.
        /// </summary>
        public class LateUpdateModuleInfo
        {
            public ILateUpdate Module;
            public string ModuleName;
            public int Priority;
            public bool WaitToRemove;
            public int ExceptionCount;
        }

        public List<ModuleInfo> Modules = new List<ModuleInfo>();

        public List<LateUpdateModuleInfo> LateUpdateModules = new List<LateUpdateModuleInfo>();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool useProfiler;

        public bool UseProfiler
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return useProfiler; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { useProfiler = value; }
        }

        /// <summary>
        /// Set by any add or remove. An update pass reads it after each callback to find its place
        /// again, then resets it.
        /// </summary>
        private bool moduleListModified = false;

        /// <summary>
        /// When true at the end of a pass, EndUpdate purges the entries waiting for removal.
        /// </summary>
        private bool checkUnregistered = false;

        private ModuleInfo curModule = null;

        private LateUpdateModuleInfo curLateModule = null;
    }
}
