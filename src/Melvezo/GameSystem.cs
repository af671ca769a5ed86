/*
 * Keeps the program's shared services in static fields and gives one static entry point for their
 * lifecycle, module registration, object injection, messaging and per-frame updates. The static
 * constructor builds the services once. Initialize brings them up in dependency order, installs
 * the built-in module, then runs InitHook and dispatches Initialized. Cleanup dispatches
 * CleaningUp, runs CleanHook, unregisters every module and tears the services down in roughly
 * reverse order. Registering a module does catalog registration, injection, dispatcher and command
 * binding and then adds it to ModuleManager; unregistering undoes those steps backwards. The
 * per-frame methods each forward to the services in a fixed order.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Melvezo
{
    public partial class GameSystem
    {
        public static Config Config;

        public static Pool Pool;

        public static SyncPool SyncPool;

        public static IdKeyGenerator KeyGen;

        public static SharedExecution SharedExecution;

        public static CordPack CordPack;

        public static Dispatcher Dispatcher;

        public static DispatchAgency Agency;

        public static DispatcherThreadPool DispatcherThreadPool;

        public static DelayedMessageQueue DelayedMessageQueue;

        public static MessageBridge Bridge;

        /// <summary>
        /// The static constructor does not build this; Initialize copies it from Bridge.Queue, so
        /// the Enqueue methods need Initialize to have run first.
        /// </summary>
        public static MessageBridgeQueue Queue;

        public static MessageSerializer MessageSerializer;

        public static PacketPool PacketPool;

        public static ChannelMaster ChannelMaster;

        public static AssemblyCatalog AssemblyCatalog;

        public static TypeCatalog TypeCatalog;

        public static PartCatalog PartCatalog;

        public static ModuleManager ModuleManager;

        public static ChoreScheduler ChoreScheduler;

        public static ChoreInstructionDepot ChoreInstructionDepot;

        public static RuntimeAssembly RuntimeAssembly;

        public static Logger Logger;

        public static Watcher Watcher;

        public static DevCommandManager CommandManager;

        public static LateDestroyer LateDestroyer;

        /// <summary>
        /// Called after IsInitialized becomes true and before the Initialized message is
        /// dispatched; null means there is no hook.
        /// </summary>
        public static Action InitHook;

        /// <summary>
        /// Called in Cleanup after CleaningUp is dispatched and before any module is unregistered.
        /// </summary>
        public static Action CleanHook;

        /// <summary>
        /// Runs once, before the first use of any GameSystem static, so every service except Queue
        /// exists even before Initialize. Cleanup clears the services but never replaces them, so a
        /// later Initialize reuses the same instances.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static GameSystem()
        {
            Config = new Config();
            Pool = new Pool();
            PacketPool = new PacketPool(0);
            ChannelMaster = new ChannelMaster();
            AssemblyCatalog = new AssemblyCatalog();
            TypeCatalog = new TypeCatalog();
            PartCatalog = new PartCatalog();
            ModuleManager = new ModuleManager();
            ChoreScheduler = new ChoreScheduler();
            ChoreInstructionDepot = new ChoreInstructionDepot();
            RuntimeAssembly = new RuntimeAssembly();
            Logger = new Logger();
            Watcher = new Watcher();
            CommandManager = new DevCommandManager();
            LateDestroyer = new LateDestroyer();
            SyncPool = new SyncPool();
            KeyGen = new IdKeyGenerator(0);
            SharedExecution = new SharedExecution();
            CordPack = new CordPack();
            Dispatcher = new Dispatcher();
            Agency = new DispatchAgency();
            DispatcherThreadPool = new DispatcherThreadPool();
            DelayedMessageQueue = new DelayedMessageQueue();
            Bridge = new MessageBridge();
            MessageSerializer = new MessageSerializer();
        }

        /// <summary>
        /// Only Initialize and Cleanup change this, and it keeps each of them from running twice in
        /// a row.
        /// </summary>
        public static bool IsInitialized
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Initialize()
        {
            if (IsInitialized)
            {
                // A second call leaves everything as it is and reports false.
                return false;
            }

            // The dispatch and messaging services start before the catalogs. TypeCatalog is handed
            // the Dispatcher, and InstallSystemModules later binds module methods to it.
            DispatcherRegistry.Initialize();
            SharedExecution.Initialize();
            CordPack.Initialize();
            Dispatcher.Initialize();
            Agency.Initialize();
            DispatcherThreadPool.Initialize();
            Bridge.Initialize();
            // Taken after Bridge.Initialize has run, and not in the static constructor.
            Queue = Bridge.Queue;
            MessageSerializer.Initialize();
            ChannelMaster.Initialize();

            TypeCatalog.Initialize(Dispatcher);
            PartCatalog.Initialize();
            // DecideProfilerUsage returns true, so each Initialize turns the profiler flag on.
            ModuleManager.UseProfiler = DecideProfilerUsage();
            ChoreScheduler.Initialize();
            Logger.Initialize();
            Watcher.Initialize();
            CommandManager.Initialize();
            LateDestroyer.Initialize();
            // Runs after every service is up, because RegisterModule uses TypeCatalog, the
            // Dispatcher, CommandManager and ModuleManager.
            InstallSystemModules();

            // Set before the hook and the Initialized message, so code they reach sees the system
            // as initialized, and UnregisterObject no longer only warns.
            IsInitialized = true;

            InvokeInitHook();

            // Dispatched last, once the built-in module is registered and the hook has run.
            new GameSystem.Initialized().Dispatch();

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Cleanup()
        {
            // Returns without doing anything when Initialize has not run or Cleanup already ran.
            if (!IsInitialized)
            {
                return;
            }

            // Sent first, while every module and handler is still registered, so they can react
            // before teardown starts.
            new CleaningUp().Dispatch();

            InvokeCleanHook();

            // Passing true also removes modules that implement ISystemModule, which the public
            // UnregisterAllModules keeps.
            UnregisterAllModules(true);

            CoroutineProcessor = null;

            if (MaterialEx != null)
            {
                MaterialEx.Cleanup();
                MaterialEx = null;
            }

            PrefabPool.Cleanup();

            // Services stop in roughly the reverse of the order in which Initialize started them,
            // so the dispatcher and its registries outlive the catalogs and modules that used
            // them.
            LateDestroyer.Cleanup();
            CommandManager.Cleanup();
            Watcher.Cleanup();
            Logger.Cleanup();
            ModuleManager.Cleanup();
            PartCatalog.Cleanup();
            TypeCatalog.Cleanup();
            AssemblyCatalog.Clear();

            ChannelMaster.Cleanup();
            PacketPool.Clear();
            MessageSerializer.Cleanup();
            Bridge.Cleanup();
            DelayedMessageQueue.Clear();
            DispatcherThreadPool.Cleanup();
            Agency.Cleanup();
            Dispatcher.Cleanup();
            CordPack.Cleanup();
            SharedExecution.Cleanup();
            DispatcherRegistry.Cleanup();
            RuntimeAssembly.Cleanup();

            // The pools and Config are cleared last, after every service that may draw on them has
            // stopped.
            SyncPool.Clear();
            Pool.Clear();
            Config.Clear();

            // Cleared last, so a later Initialize runs the full startup again on the same service
            // instances.
            IsInitialized = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsConfigOn(string key)
        {
            return Config.GetBool(key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsConfigOn(string key, bool defaultValue)
        {
            return Config.GetBool(key, defaultValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsConfigCase(string key, string value)
        {
            // Uses string ==, so the match is ordinal and case-sensitive; for example "On" does
            // not match "on".
            return Config[key] == value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterObject(object obj, object overrideFilter = null)
        {
            // Injection runs before method registration, so the object's members are filled in
            // before any message can reach its handlers.
            Inject(obj);
            Dispatcher.RegisterMethods(obj, overrideFilter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterObject(object obj, object overrideFilter = null)
        {
            // After Cleanup the services have been torn down, so the call only warns and returns.
            // RegisterObject has no such check.
            if (!IsInitialized)
            {
                Debug.LogWarning("GameSystem.UnregisterObject(): Object unregistering happens after GameSystem cleaned up");

                return;
            }

            // Reverses RegisterObject: handlers are removed before the injected members are
            // cleared.
            Dispatcher.UnregisterMethods(obj, overrideFilter);
            Uninject(obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Inject(object obj)
        {
            // The four injectors run in this order, and Uninject runs them backwards.
            TypeCatalog.Inject(obj);
            AssetInjector.Inject(obj);
            PrefabPool.Inject(obj);
            PartCatalog.Inject(obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Uninject(object obj)
        {
            PartCatalog.Uninject(obj);
            PrefabPool.Uninject(obj);
            AssetInjector.Uninject(obj);
            TypeCatalog.Uninject(obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterModule(IModule module, ModulePriority priority = ModulePriority.Default)
        {
            RegisterModule(module, (int) priority);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterModule(IModule module, int priority)
        {
            // The module is known to TypeCatalog before injection. It is added to ModuleManager
            // only after its members are injected and its handlers and commands are bound.
            TypeCatalog.Register(module);
            Inject(module);
            Dispatcher.RegisterMethods(module);
            CommandManager.RegisterMethods(module);
            ModuleManager.Add(module, priority);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UnregisterModule(IModule module)
        {
            // A module that ModuleManager does not hold is left untouched and reported with false.
            // The steps after this undo RegisterModule in reverse order.
            if (!ModuleManager.Remove(module))
            {
                return false;
            }

            CommandManager.UnregisterMethods(module);
            Dispatcher.UnregisterMethods(module);
            Uninject(module);
            TypeCatalog.Unregister(module);

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UnregisterModule<T>() where T : class, IModule
        {
            // Looks the module up by type through ModuleManager.Find and returns false when no
            // such module is registered.
            var module = FindModule<T>();

            if (module == null)
            {
                return false;
            }

            return UnregisterModule(module);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterAllModules()
        {
            UnregisterAllModules(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TModule FindModule<TModule>() where TModule : class, IModule
        {
            return ModuleManager.Find<TModule>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IModule FindModule(string moduleTypeName)
        {
            return ModuleManager.Find(moduleTypeName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TDomain FindDomain<TDomain>() where TDomain : Domain
        {
            // Finds only a module registered as DomainModule<TDomain>; when there is none, the
            // result is null.
            var domainModule = ModuleManager.Find<DomainModule<TDomain>>();

            return domainModule == null
                ? default(TDomain)
                : domainModule.Domain;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TModule RequireModule<TModule>() where TModule : class, IModule
        {
            // Unlike FindModule, this logs a missing module as an error, but it still returns
            // null, so callers must check the result.
            var module = ModuleManager.Find<TModule>();

            if (module == null)
            {
                Debug.LogError("GameSystem.RequieModule(): Fail to Acquire: " + typeof(TModule).Name);
            }

            return module;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IModule DynamicRegisterModule(string name, ModulePriority priority = ModulePriority.Default)
        {
            return DynamicRegisterModule<IModule>(name, priority);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T DynamicRegisterModule<T>(string name, ModulePriority priority = ModulePriority.Default)
            where T : class, IModule
        {
            var module = default(T);

            // In the editor, RuntimeAssembly's catalog is tried first. Outside the editor, or when
            // that attempt gives null, AssemblyCatalog creates the module from the name.
            if (Application.isEditor)
            {
                module = RuntimeAssembly.Catalog.Create<T>(name);
            }

            if (module == null)
            {
                module = AssemblyCatalog.Create<T>(name);
            }

            // When neither catalog builds the module, nothing is registered and null is returned.
            if (module == null)
            {
                Debug.LogError("GameSystem.DynamicRegisterModule(): Can't find the module: " + typeof(T).Name + " / " + name);

                return null;
            }

            // The ModulePriority is passed as its int value, which is the same path the other
            // RegisterModule overload takes.
            RegisterModule(module, (int) priority);

            return module;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DynamicUnregisterModule(string moduleTypeName)
        {
            // Looks the module up by type name. Once the module is found, the method returns true
            // whatever UnregisterModule returns.
            var module = ModuleManager.Find(moduleTypeName);

            if (module == null)
            {
                Debug.LogError("GameSystem.DynamicUnregisterModule(): Can't find the module: " + moduleTypeName);

                return false;
            }

            UnregisterModule(module);

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Dispatch(MessageBase msg, object filter = null)
        {
            // Passes a null receiver, while DispatchTo passes one; the bool comes straight from
            // Dispatcher.Dispatch.
            return Dispatcher.Dispatch(null, msg, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DispatchTo(object receiver, MessageBase msg, object filter = null)
        {
            return Dispatcher.Dispatch(receiver, msg, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Query(QueryBase query, object filter = null)
        {
            // Follows the same pattern as Dispatch: a null receiver here and an explicit one in
            // QueryTo.
            return Dispatcher.Query(null, query, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool QueryTo(object receiver, QueryBase query, object filter = null)
        {
            return Dispatcher.Query(receiver, query, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Request<T>(T req, Action<T> replyHandler, object filter = null) where T : RequestBase
        {
            // Replies go to the typed handler here, while the other overload passes replyAs
            // instead.
            return Dispatcher.Request(req, replyHandler, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Request(RequestBase req, object replyAs = null, object filter = null)
        {
            return Dispatcher.Request(req, replyAs, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Reply(RequestBase req)
        {
            return Dispatcher.Reply(req);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DelayedDispatch(float delay, MessageBase msg, object filter = null)
        {
            // The float overloads take a delay and the DateTime overloads take a target time. All
            // of them queue with a null receiver, and DelayedMessageQueue.DispatchAll in Update
            // delivers them through the Dispatcher.
            DelayedMessageQueue.EnqueueDispatch(delay, null, msg, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DelayedRequest<T>(float delay, T req, Action<T> replyHandler, object filter = null) where T : RequestBase
        {
            DelayedMessageQueue.EnqueueRequestWithHandler(delay, null, req, replyHandler, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DelayedRequest(float delay, RequestBase req, object replyAs, object filter = null)
        {
            DelayedMessageQueue.EnqueueRequest(delay, null, req, replyAs, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DelayedReply(float delay, RequestBase req)
        {
            DelayedMessageQueue.EnqueueReply(delay, req);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DelayedDispatch(DateTime targetTime, MessageBase msg, object filter = null)
        {
            DelayedMessageQueue.EnqueueDispatch(targetTime, null, msg, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DelayedRequest<T>(DateTime targetTime, T req, Action<T> replyHandler, object filter = null) where T : RequestBase
        {
            DelayedMessageQueue.EnqueueRequestWithHandler(targetTime, null, req, replyHandler, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DelayedRequest(DateTime targetTime, RequestBase req, object replyAs, object filter = null)
        {
            DelayedMessageQueue.EnqueueRequest(targetTime, null, req, replyAs, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DelayedReply(DateTime targetTime, RequestBase req)
        {
            DelayedMessageQueue.EnqueueReply(targetTime, req);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void EnqueueDispatch(MessageBase msg, object filter = null)
        {
            // Goes through Queue, the bridge's queue, instead of the Dispatcher. Queue is null
            // until Initialize has run.
            Queue.EnqueueDispatch(null, null, msg, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void EnqueueRequest(RequestBase req, object replyAs, object filter = null)
        {
            Queue.EnqueueRequest(null, req, replyAs, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void EnqueueReply(RequestBase reply)
        {
            Queue.EnqueueReply(null, reply);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LateDestroy(ILateDestroyed gameObj)
        {
            // LateDestroyer.Update runs at the start of each Update.
            LateDestroyer.Register(gameObj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update()
        {
            // Within a frame, pending late destroys run first, then channels and the bridge, then
            // the delayed message queue, then the chore pre-update. Modules update last, so
            // messages handled by the earlier steps are dispatched before modules run.
            LateDestroyer.Update();

            // Each step is wrapped in a BeginProfile and EndProfile pair with a label, and both
            // return early when ModuleManager.UseProfiler is off.
            BeginProfile("ChannelMaster.Update()");
            ChannelMaster.Update();
            EndProfile();

            BeginProfile("Bridge.Update()");
            Bridge.Update();
            EndProfile();

            BeginProfile("DelayedMessageQueue.DispatchAll()");
            DelayedMessageQueue.DispatchAll(Dispatcher);
            EndProfile();

            BeginProfile("ChoreScheduler.PreUpdate()");
            ChoreScheduler.PreUpdate();
            EndProfile();

            ModuleManager.Update();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BeginFixedUpdate()
        {
            // BeginFixedUpdate and EndFixedUpdate bracket a fixed step: modules run here, and
            // chores run in EndFixedUpdate.
            ModuleManager.FixedUpdate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void EndFixedUpdate()
        {
            ChoreScheduler.FixedUpdate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LastUpdate()
        {
            // Modules update before the chore scheduler's main update.
            ModuleManager.LastUpdate();
            ChoreScheduler.Update();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LateUpdate()
        {
            // Watcher updates after every module's late update.
            ModuleManager.LateUpdate();
            Watcher.Update();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void EndFrame()
        {
            ChoreScheduler.EndFrame();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OnDisplaying()
        {
            ChoreScheduler.OnDisplaying();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InvokeInitHook()
        {
            // A null hook is skipped.
            if (InitHook != null)
            {
                InitHook();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InvokeCleanHook()
        {
            if (CleanHook != null)
            {
                CleanHook();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void InstallSystemModules()
        {
            // Called from Initialize; Cleanup removes this module through
            // UnregisterAllModules(true), whether or not it is a system module.
            RegisterModule(new DPCModule(), ModulePriority.Default);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UnregisterAllModules(bool includeSystemModule)
        {
            // Walks from the last index down, so if UnregisterModule removes the entry from
            // Modules, the indexes still to be visited don't shift.
            for (var i = ModuleManager.Modules.Count - 1; 0 <= i; i--)
            {
                var info = ModuleManager.Modules[i];

                // System modules stay unless includeSystemModule is true, and all other modules
                // are unregistered in every case.
                if (info.Module is ISystemModule)
                {
                    if (includeSystemModule)
                    {
                        UnregisterModule(info.Module);
                    }
                }
                else
                {
                    UnregisterModule(info.Module);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void BeginProfile(string name)
        {
            if (!ModuleManager.UseProfiler)
            {
                return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void EndProfile()
        {
            if (!ModuleManager.UseProfiler)
            {
                return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool DecideProfilerUsage()
        {
            // Returns true in every case.
            return true;
        }

        /// <summary>
        /// Because of Conditional, calls to this method take place only where SUF_DEBUG is defined.
        /// It throws when it is given a module.
        /// </summary>
        [Conditional("SUF_DEBUG")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DebugCheckObjectValidity(object obj)
        {
            if (obj is IModule)
            {
                throw new Exception("GameSystem.Register/UnregisterObject(): Should not be used with Module: " + obj.GetType().FullName);
            }
        }

        #region Message Inner Types

        /// <summary>
        /// Dispatched at the end of Initialize, after InitHook.
        /// </summary>
        public class Initialized : MessageBase
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Initialized()
            {
            }
        }

        /// <summary>
        /// Dispatched at the start of Cleanup, before CleanHook and before any module is
        /// unregistered.
        /// </summary>
        public class CleaningUp : MessageBase
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public CleaningUp()
            {
            }
        }

        #endregion
    }
}
