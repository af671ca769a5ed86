/*
 * Boots the framework and drives its frame loop from Unity callbacks. InitialExecution's Awake
 * checks that a LastExecution component sits on the same object, resolves and creates an
 * IBootstrap, then runs the bootstrap's setup steps in a fixed order before dispatching Awaked.
 * Its FixedUpdate and Update call GameSystem's begin and update steps; LastExecution's
 * FixedUpdate, Update and LateUpdate call the matching end, last-update and end-frame steps.
 * LastExecution's coroutine calls GameSystem.OnDisplaying at each end of frame. On quit, Quitting
 * is dispatched before modules, entities and GameSystem are torn down.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	[AddComponentMenu("SUF/InitialExecution")]
	public partial class InitialExecution : MonoBehaviour
	{
		public class Awaked : MessageBase {}
		public class Started : MessageBase {}
		public partial class Paused : MessageBase {}
		public partial class Focused : MessageBase {}
		public class Quitting : MessageBase {}
		public class EditorQuitting : MessageBase {}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AddDefaultAssemblyEntry(AssemblyCatalog catalog)
        {
			// Each type or attribute added here is an entry that the catalog's later Parse call
			// scans the script assembly against.
			catalog.Add<IBootstrap>();
			catalog.Add<IModule>();
            catalog.Add<EntityBase>();
            catalog.AddAttribute<DevVariableGroupAttribute>();
			catalog.AddAttribute<RegisterOnLoadAttribute>();
			catalog.Add<ITagSerializeRoutine>();
			catalog.Add<ITagProtocol>();
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Awake()
		{
			PrintDebugMode();

			// IsWorking is set before the checks below, so it is already true when either of them
			// returns early.
			IsWorking = true;
			awakingTime = TimeEx.RealtimeSinceStartup;

			// Either check failing stops the whole boot: nothing after it runs, bootstrap may stay
			// null and Awaked is never dispatched.
			if (InitializeExecution() == false)
				return;

			if (InitializeBootstrap() == false)
				return;

			// Order matters: every later step calls into the bootstrap created above. The catalog
			// is filled before the serializer and watcher are set up, and modules come last, after
			// FirstAwake.
			InitializeSystem();
			InitializeEnvironment();
			InitializeAssemblyCatalog();
			InitializeMessageSerializer();
			InitializeWatcher();
			InitializeFirstAwake();
			InitializeModule();

			GameSystem.Dispatch(new Awaked());

			if (PrintBootTime)
			{
				Debug.LogFormat("InitialExecution.Awake(): {0}, {1:F3}s Elapsed",
						UnityPlatform.Backend, TimeEx.RealtimeSinceStartup - awakingTime);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Start()
		{
			GameSystem.Dispatch(new Started());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixedUpdate()
		{
			GameSystem.BeginFixedUpdate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Update()
		{
			GameSystem.Update();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnApplicationPause(bool pause)
		{
			var msg = new Paused();
			msg.Pause = pause;
			GameSystem.Dispatch(msg);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnApplicationFocus(bool focus)
		{
			var msg = new Focused();
			msg.Focus = focus;
			GameSystem.Dispatch(msg);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnApplicationQuit()
		{
			// Quitting is dispatched before any teardown, while modules and receivers are still
			// registered to get it.
			GameSystem.Dispatch(new Quitting());

			// bootstrap is null when Awake stopped before creating it.
			if (bootstrap != null)
			{
				bootstrap.EndHook();
			}

			GameSystem.UnregisterAllModules();
			EntitySystem.Cleanup();
			GameSystem.Cleanup();

			IsWorking = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PrintDebugMode()
		{
			if (FrameworkOption.DebugMode)
			{
				Debug.Log("SUF_DEBUG defined.");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool InitializeExecution()
		{
			// Only this object is searched, so LastExecution must be attached to the same
			// GameObject.
			var exe = GetComponent<LastExecution>();

			if (exe == null)
			{
				Debug.LogError("InitialExecution.InitializeExecution(): There is No LastExecution");
				return false;
			}

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool InitializeBootstrap()
		{
			// With no name set, the name comes from the product name with spaces removed, e.g. "My
			// Game" gives "MyGameBootstrap".
			string bootstrapName = BootstrapName;
			if (bootstrapName.IsNullOrEmpty())
			{
				var bootstrapFullName = Application.productName.Replace(" ", string.Empty) + "Bootstrap";
				bootstrapName = bootstrapFullName;
			}

			var bootstrapType = UnityAssembly.Script.GetType(bootstrapName);
			if (bootstrapType == null)
			{
				// An explicitly set name and a derived default name that fail to resolve log
				// different errors, but both abort the boot.
				if (BootstrapName.IsNullOrEmpty() == false)
				{
					Debug.LogError("InitialExecution.InitializeBootstrap(): No such Bootstrap class: " + bootstrapName);
					return false;
				}

				Debug.LogError("InitialExecution.InitializeBootstrap(): Can't find default bootstrap: " + bootstrapName);
				return false;
			}

			// The "as" cast gives null for a type that doesn't implement IBootstrap, and that case
			// is reported as a failed creation.
			bootstrap = Activator.CreateInstance(bootstrapType) as IBootstrap;
			if (bootstrap == null)
			{
				Debug.LogError("InitialExecution.InitializeBootstrap(): Failed to create: " + bootstrapType.Name);
				return false;
			}

			bootstrap.BeginHook();

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeSystem()
		{
			bootstrap.InitializeSystem();
			// This component becomes the host that GameSystem runs coroutines on.
			GameSystem.CoroutineProcessor = this;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeEnvironment()
		{
			bootstrap.InitializeEnvironment();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeAssemblyCatalog()
		{
			// The bootstrap's entries are added first, then the defaults; Parse must run last so
			// it sees all of them.
			bootstrap.InitializeAssemblyCatalog(GameSystem.AssemblyCatalog);

			AddDefaultAssemblyEntry(GameSystem.AssemblyCatalog);

			GameSystem.AssemblyCatalog.Parse(UnityAssembly.Script);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeMessageSerializer()
		{
			bootstrap.InitializeSerializer(GameSystem.MessageSerializer);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeWatcher()
		{
			bootstrap.InitializeWatcher();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeFirstAwake()
		{
			var mbs = FindObjectsOfType(typeof(MonoBehaviour));
			var ifas = mbs.SelectCastable<IFirstAwake>().ToList();
			// Sorts ascending, so the lower FirstAwakePriority runs first, e.g. priorities 5 and
			// -2 run -2 then 5.
			ifas.Sort((IFirstAwake a, IFirstAwake b) => a.FirstAwakePriority - b.FirstAwakePriority);

			for (var i = 0; i < ifas.Count; i++)
			{
				ifas[i].FirstAwake();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeModule()
		{
			bootstrap.InitializeModule();
		}
	}

	[AddComponentMenu("SUF/LastExecution")]
	public class LastExecution : MonoBehaviour
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Awake()
		{
			StartCoroutine(ExecutionInEndOfFrame());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixedUpdate()
		{
			GameSystem.EndFixedUpdate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Update()
		{
			GameSystem.LastUpdate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LateUpdate()
		{
			GameSystem.LateUpdate();
			GameSystem.EndFrame();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerator ExecutionInEndOfFrame()
		{
			// One WaitForEndOfFrame instance is created and reused on every pass of the loop.
			var waitForEndOfFrame = new WaitForEndOfFrame();
			while (true)
			{
				yield return waitForEndOfFrame;
				GameSystem.OnDisplaying();
			}
		}
	}
}
