/*
 * Holds a built and loaded assembly together with an AssemblyCatalog parsed from its types, and
 * rebuilds it when sources change. Initialize stores the builder setting, builds, loads and
 * parses, then marks the instance initialized; Reload needs that state, rebuilds in memory and,
 * when a new assembly results, swaps registered modules for the new types and injects into every
 * module. SourceChanged paths collect in changedSources until a completed reload reports them
 * through a Reloaded message. Cleanup undoes initialization and drops the catalog and assembly.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.IO;
using UnityEngine;

namespace Melvezo {
	
	public class RuntimeAssembly {

		public class Reloaded : MessageBase 
		{
			public List<string> ChangedSources;
		}

		public class SourceChanged : MessageBase 
		{
			public string Path;
		}

		public DllBuilderSetting Setting;

		public bool IsInitialized { get; private set; }

		public DateTime MinInputModTime;

		public Assembly Dll { get; private set; }

		public AssemblyCatalog Catalog = new AssemblyCatalog();


		public bool Initialize(DllBuilderSetting setting)
		{
			// The body ends either by returning false or by setting IsInitialized, so it runs at
			// most once, and a call on an initialized instance returns true without rebuilding.
			while (!IsInitialized)
			{
				PrepareCatalog();
				PrepareBuilder(setting);
			
				// A failed build returns before IsInitialized is set, so Reload keeps refusing to
				// run.
				if (!Build(false))
					return false;
			
				while (true)
				{
					Assembly dll = Load();
					// The catalog is reparsed only when Load returns a different assembly from the
					// one already held.
					if(Dll != dll)
					{
						Dll = dll;
						Catalog.Parse(dll);
					}
					break;
				}

				InitializeSourceWatch();

				IsInitialized = true;				
			}
			
			return true;
		}

		public void Cleanup()
		{
			// Runs only while initialized, so a second Cleanup does nothing.
			while (IsInitialized)
			{
				CleanupSourceWatch();
				
				Catalog.Clear();
				Dll = null;
				
				IsInitialized = false;
			}
		}

		private List<string> changedSources = new List<string>();


		[Handler(ChoreScheme.SingleReboot)]
		private IEnumerator Handler(SourceChanged msg) {
			// Records the changed path, then reloads after a 0.3 second wait.
			changedSources.Add(msg.Path);
			
			yield return WaitFor.Seconds(0.3f);
			
			Reload();
		}
		
		public bool Reload()
		{
			if (!IsInitialized)
				return false;

			if (!Build(true))
				return false;

			Assembly dll = Load ();
			// An unchanged assembly ends here with true, without dispatching Reloaded or clearing
			// changedSources, so the recorded paths carry over to the next reload.
			if (Dll == dll)
				return true;
			Dll = dll;
			Catalog.Parse (dll);

			// Modules are replaced before reinjection so the new instances are injected as well.
			ReplaceModules();
			
			Reinjection();
			
			Reloaded message = new Reloaded();
			message.ChangedSources = changedSources;
			message.Dispatch();
			
			// The message holds this same list, so a handler that needs the paths after dispatch
			// must copy them.
			changedSources.Clear();

			return true;
		}

		private void PrepareCatalog() {
			Catalog.Add <IModule> ();
			Catalog.Add <EntityBase> ();

			// In the editor the catalog gets no Forward; outside it, it forwards to
			// GameSystem.AssemblyCatalog.
			if (Application.isEditor)
				return;

			Catalog.Forward = GameSystem.AssemblyCatalog;
		}

		/// <summary>
		/// For each IModule type in the new catalog, a registered module with the same full name is
		/// unregistered and replaced by a fresh instance at default priority; types with no
		/// registered module are skipped.
		/// </summary>
		private void ReplaceModules() {
			while (true) {
				Dictionary<string, Type> moduleTypes = this.Catalog.ImplementedTypes [typeof(IModule)];
				foreach (var _kv in moduleTypes) {
					Type type = _kv.Value;
					while (true) {
						IModule module = GameSystem.ModuleManager.Find (type.FullName);
						if (module == null)
							break;

						GameSystem.UnregisterModule (module);
						module = this.Catalog.Create <IModule> (type.FullName);
						GameSystem.RegisterModule (module, ModulePriority.Default);
						break;
					}
				}

				break;
			}
		}
		
		private void Reinjection() {
			List<ModuleManager.ModuleInfo> modules = GameSystem.ModuleManager.Modules;
			int i = 0;
			for(int count = modules.Count; i < count; ++i) {
				ModuleManager.ModuleInfo info = modules[i];
				GameSystem.TypeCatalog.Inject(info.Module);
			}
		}
		
		private void PrepareBuilder(DllBuilderSetting setting) {
			Setting = setting;
		}

		private bool Build(bool inMemory)
		{

			return false;
		}

		private Assembly Load() {
			
			return null;
		}

		private Assembly LoadAssemblyByBinary(string path) {
			byte[] bytes = File.ReadAllBytes(path);
			return Assembly.Load(bytes);
		}
		
		private void InitializeSourceWatch() {
		}
		
		private void CleanupSourceWatch() {
		}
	}
	
}
