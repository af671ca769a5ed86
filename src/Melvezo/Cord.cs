using System;
using System.Threading;
using System.Runtime.CompilerServices;
using UnityEngine;
using ThreadPriority = System.Threading.ThreadPriority;

namespace Melvezo
{
	/// <summary>
	/// 쓰레드를 표현하는 컴포넌트.\n
	/// 하부 쓰레드는 Cord 클래스를 상속하여 자신을 특화시킬 수 있다.\n
	/// </summary>
	public class Cord
	{
		/// <summary>
		/// The named data slot is shared across the process, while the value stored in it is per
		/// thread. Main stores this Cord in the slot so Current can find it, and threads that are
		/// not Cords read null.
		/// </summary>
		private static LocalDataStoreSlot slot = Thread.GetNamedDataSlot("Cord");

		/// <summary>
		/// 현재 코드가 수행되는 쓰레드에 대응된 Cord 객체
		/// </summary>
		public static Cord Current
		{
			// Current is null on any thread that is not running a Cord's Main, such as the Unity
			// main thread. Every GetCurrent... helper then falls back to the GameSystem-wide
			// instance.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Thread.GetData(slot) as Cord; }
		}

		/// <summary>
		/// 쓰레드 ID
		/// </summary>
		public int Id
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return thread.ManagedThreadId; }
		}

		/// <summary>
		/// 쓰레드 이름
		/// </summary>
		public string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}
		
		/// <summary>
		/// 폴링 상황에서 루프마다 쓰레드를 슬립시킬 시간(ms).\n
		/// -1이면 슬립시키지 않는다.
		/// </summary>
		public int SleepInterval = -1;

		/// <summary>
		/// 이 Cord가 갖고 있는 Dispatcher 객체 인스턴스
		/// </summary>
		public Dispatcher Dispatcher;

		/// <summary>
		/// 이 Cord가 갖고 있는 DelayedMessageQueue 객체 인스턴스
		/// </summary>
		public DelayedMessageQueue DelayedMessageQueue;

		/// <summary>
		/// 이 Cord가 갖고 있는 MessageBridge 객체 인스턴스
		/// </summary>
		public MessageBridge Bridge;

		/// <summary>
		/// 이 Cord가 갖고 있는 MessageBridgeQueue 객체 인스턴스
		/// </summary>
		public MessageBridgeQueue Queue;

		/// <summary>
		/// 이 Cord가 갖고 있는 ChannelMaster 객체 인스턴스
		/// </summary>
		public ChannelMaster ChannelMaster;

		/// <summary>
		/// 이 Cord가 갖고 있는 TypeCatalog 객체 인스턴스
		/// </summary>
		public TypeCatalog TypeCatalog;

		/// <summary>
		/// 이 Cord가 갖고 있는 PartCatalog 객체 인스턴스
		/// </summary>
		public PartCatalog PartCatalog;

		/// <summary>
		/// 이 Cord가 갖고 있는 ModuleManager 객체 인스턴스
		/// </summary>
		public ModuleManager ModuleManager;

		/// <summary>
		/// 이 Cord가 갖고 있는 ChoreScheduler 객체 인스턴스
		/// </summary>
		public ChoreScheduler ChoreScheduler;

		/// <summary>
		/// 이 Cord가 갖고 있는 ChoreInstructionDepot 객체 인스턴스
		/// </summary>
		public ChoreInstructionDepot ChoreInstructionDepot;

		/// <summary>
		/// 하부 쓰레드 우선순위
		/// </summary>
		public ThreadPriority Priority
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return thread.Priority; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { thread.Priority = value; }
		}

		/// <summary>
		/// 폴링 여부
		/// </summary>
		public bool Polling
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			protected set;
		}

		/// <summary>
		/// 쓰레드가 실행중인가
		/// </summary>
		public bool IsRunning
		{
			// IsRunning turns false as soon as a StopCall is handled, even though the thread stays
			// alive until the teardown after the loop finishes.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return thread.IsAlive && stopCommanded == false; }
		}
		
		/// <summary>
		/// The constructor creates the thread and the service fields; the services are initialized on
		/// the thread itself (their pools are per thread) before the loop starts.
		/// </summary>
		Thread thread;
		AutoResetEvent queuedEvent;

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected Cord()
		{
			Dispatcher = new Dispatcher();
			DelayedMessageQueue = new DelayedMessageQueue();
			Bridge = new MessageBridge();
			Queue = Bridge.Queue;
			ChannelMaster = new ChannelMaster();
			TypeCatalog = new TypeCatalog();
			PartCatalog = new PartCatalog();
			ModuleManager = new ModuleManager();
			ChoreScheduler = new ChoreScheduler();
			ChoreInstructionDepot = new ChoreInstructionDepot();

			thread = new Thread(() =>
			{
				Dispatcher.Initialize();
				TypeCatalog.Initialize(Dispatcher);
				PartCatalog.Initialize(this);
				Bridge.Initialize(this);
				ChannelMaster.Initialize();
				ChoreScheduler.Initialize();
				Main();
			});
			thread.IsBackground = true;
		}

		// 정지 신호가 들어왔나.
		// Thread.IsAlive는 정지 신호가 들어와서 실제 쓰레드가 종료될때 까지 유지되는 flag이므로 따로 둠
		bool stopCommanded;

		/// <summary>
		/// 쓰레드 종료 요청 메시지
		/// </summary>
		public class StopCall : MessageBase
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public StopCall()
			{ }
		}

		/// <summary>
		/// 로컬 쓰레드에서 Dispatcher 객체를 얻는다.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Dispatcher GetCurrentDispatcher()
		{
			return CordExtMethod.GetDispatcher(Cord.Current);
		}

		/// <summary>
		/// 로컬 쓰레드에서 DelayedMessageQueue 객체를 얻는다.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DelayedMessageQueue GetCurrentDelayedQueue()
		{
			return CordExtMethod.GetDelayedQueue(Cord.Current);
		}

		/// <summary>
		/// 로컬 쓰레드에서 MessageBrigeQueue 객체를 얻는다.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MessageBridgeQueue GetCurrentQueue()
		{
			return CordExtMethod.GetQueue(Cord.Current);
		}

		/// <summary>
		/// 로컬 쓰레드에서 MessageBridge 객체를 얻는다.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MessageBridge GetCurrentBridge()
		{
			return CordExtMethod.GetBridge(Cord.Current);
		}

		/// <summary>
		/// 로컬 쓰레드에서 ChannelMaster 객체를 얻는다.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChannelMaster GetCurrentChannelMaster()
		{
			return CordExtMethod.GetChannelMaster(Cord.Current);
		}

		/// <summary>
		/// 메시지를 송신한다.
		/// </summary>
		/// <param name="msg">메시지 객체</param>
		/// <param name="filter">필터 객체</param>
		/// <returns>수신 객체를 찾았으면 true 아니면 false</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Dispatch(MessageBase msg, object filter = null)
		{
			return GetCurrentDispatcher().Dispatch(null, msg, filter);
		}

		/// <summary>
		/// 지연 메시지를 송신한다.
		/// </summary>
		/// <param name="time">지연 시간(초)</param>
		/// <param name="msg">메시지 객체</param>
		/// <param name="filter">필터 객체</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void DelayedDispatch(float time, MessageBase msg, object filter = null)
		{
			GetCurrentDelayedQueue().EnqueueDispatch(time, null, msg, filter);
		}

		/// <summary>
		/// 메시지를 큐에 넣는다. 큐 메시지는 쓰레드 루프 당 한 번만 처리된다.
		/// </summary>
		/// <param name="msg">메시지 객체</param>
		/// <param name="filter">필터 객체</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void EnqueueDispatch(MessageBase msg, object filter = null)
		{
			GetCurrentQueue().EnqueueDispatch(null, null, msg, filter);
		}

		/// <summary>
		/// 메시지를 큐에 넣는다. 큐 메시지는 쓰레드 루프 당 한 번만 처리된다.
		/// </summary>
		/// <param name="cord">수신측 Cord 객체</param>
		/// <param name="msg">메시지 객체</param>
		/// <param name="filter">필터 객체</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void DispatchTo(Cord cord, MessageBase msg, object filter = null)
		{
			cord.GetQueue().EnqueueDispatch(null, null, msg, filter);
		}

		/// <summary>
		/// 메시지를 큐에 넣는다. 큐 메시지는 쓰레드 루프 당 한 번만 처리된다.
		/// </summary>
		/// <param name="cordId">수신측 Cord 쓰레드 ID</param>
		/// <param name="msg">메시지 객체</param>
		/// <param name="filter">필터 객체</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void DispatchTo(int cordId, MessageBase msg, object filter = null)
		{
			Cord target;
			// An unknown Id is logged and the message is dropped, and the caller gets no result to
			// check.
			if ( GameSystem.CordPack.TryGet(cordId, out target) == false )
			{
				Debug.LogError("CordPack.QueueTo(): No such Id: " + cordId);
				return;
			}
			DispatchTo(target, msg, filter);
		}

		/// <summary>
		/// 파트너 쓰레드로 리퀘스트를 보낸다.
		/// </summary>
		/// <typeparam name="T">리퀘스트 타입</typeparam>
		/// <param name="req">리퀘스트 객체</param>
		/// <param name="replyHandler">리플라이 핸들러</param>
		/// <param name="filter">필터 객체</param>
		/// <returns>수신 객체를 찾았으면 true 아니면 false</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Request<T>(T req, Action<T> replyHandler, object filter = null) where T : RequestBase
		{
			return GetCurrentDispatcher().Request(req, replyHandler, filter);
		}

		/// <summary>
		/// 파트너 쓰레드로 리퀘스트를 보낸다.
		/// </summary>
		/// <param name="req">리퀘스트 객체</param>
		/// <param name="replyAs">리플라이 처리 인터페이스</param>
		/// <param name="filter">필터 객체</param>
		/// <returns>수신 객체를 찾았으면 true 아니면 false</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Request(RequestBase req, object replyAs, object filter = null)
		{
			return GetCurrentDispatcher().Request(req, replyAs, filter);
		}

		/// <summary>
		/// 파트너 쓰레드로 리퀘스트를 보낸다.
		/// </summary>
		/// <param name="req">리퀘스트 객체</param>
		/// <param name="replyAs">리플라이 처리 인터페이스</param>
		/// <param name="filter">필터 객체</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void EnqueueRequest(RequestBase req, object replyAs, object filter = null)
		{
			GetCurrentQueue().EnqueueRequest(null, req, replyAs, filter);
		}

		/// <summary>
		/// 파트너 쓰레드로 리퀘스트를 보낸다.
		/// </summary>
		/// <typeparam name="T">리퀘스트 타입</typeparam>
		/// <param name="cord">수신측 Cord 객체</param>
		/// <param name="req">리퀘스트 객체</param>
		/// <param name="replyHandler">리플라이 핸들러</param>
		/// <param name="filter">필터 객체</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void RequestTo<T>(Cord cord, T req, Action<T> replyHandler, object filter = null) where T : RequestBase
		{
			// The reply handler is registered on the sending thread's Dispatcher and keyed to this
			// request. This happens before the request is queued, so a fast reply cannot arrive
			// before a handler exists.
			if ( replyHandler != null )
				GetCurrentDispatcher().RegisterHandler<T>(replyHandler, req, HandlerPriority.Default, DispatchKind.Reply, true);
			cord.Queue.EnqueueRequest(null, req, null, filter);
		}

		/// <summary>
		/// 파트너 쓰레드로 리퀘스트를 보낸다.
		/// </summary>
		/// <typeparam name="T">리퀘스트 타입</typeparam>
		/// <param name="cordId">수신측 Cord 쓰레드 ID</param>
		/// <param name="req">리퀘스트 객체</param>
		/// <param name="replyHandler">리플라이 핸들러</param>
		/// <param name="filter">필터 객체</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void RequestTo<T>(int cordId, T req, Action<T> replyHandler, object filter = null) where T : RequestBase
		{
			Cord target;
			if ( GameSystem.CordPack.TryGet(cordId, out target) == false )
			{
				Debug.LogError("CordPack.RequestTo(): No such Id: " + cordId);
				return ;
			}
			RequestTo<T>(target, req, replyHandler, filter);
		}

		/// <summary>
		/// 파트너 쓰레드로 리퀘스트를 보낸다.
		/// </summary>
		/// <param name="cord">수신측 Cord 객체</param>
		/// <param name="req">리퀘스트 객체</param>
		/// <param name="replyAs">리플라이 처리 인터페이스</param>
		/// <param name="filter">필터 객체</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void RequestTo(Cord cord, RequestBase req, object replyAs, object filter = null)
		{
			cord.Queue.EnqueueRequest(null, req, replyAs, filter);
		}

		/// <summary>
		/// 파트너 쓰레드로 리퀘스트를 보낸다.
		/// </summary>
		/// <param name="cordId">수신측 Cord 쓰레드 ID</param>
		/// <param name="req">리퀘스트 객체</param>
		/// <param name="replyAs">리플라이 처리 인터페이스</param>
		/// <param name="filter">필터 객체</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void RequestTo(int cordId, RequestBase req, object replyAs, object filter = null)
		{
			Cord target;
			if ( GameSystem.CordPack.TryGet(cordId, out target) == false )
			{
				Debug.LogError("CordPack.RequestTo(): No such Id: " + cordId);
				return ;
			}
			RequestTo(target, req, replyAs, filter);
		}

		/// <summary>
		/// 리퀘스트에 대해 응답 송신.
		/// </summary>
		/// <param name="req">리퀘스트 객체</param>
		/// <returns>리퀘스트 송신자가 살아있으면 true 아니면 false.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Reply(RequestBase req)
		{
			return GetCurrentDispatcher().Reply(req);
		}

		/// <summary>
		/// 리퀘스트에 대해 응답 송신.
		/// </summary>
		/// <param name="req">리퀘스트 객체</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void EnqueueReply(RequestBase req)
		{
			GetCurrentQueue().EnqueueReply(null, req);
		}

		/// <summary>
		/// 리퀘스트에 대해 응답 송신.
		/// </summary>
		/// <param name="cord">리퀘스트를 보낸 Cord 객체</param>
		/// <param name="req">리퀘스트 객체</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ReplyTo(Cord cord, RequestBase req)
		{
			cord.Queue.EnqueueReply(null, req);
		}

		/// <summary>
		/// 리퀘스트에 대해 응답 송신.
		/// </summary>
		/// <param name="cordId">리퀘스트를 보낸 Cord 쓰레드 ID</param>
		/// <param name="req">리퀘스트 객체</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ReplyTo(int cordId, RequestBase req)
		{
			Cord target;
			if ( GameSystem.CordPack.TryGet(cordId, out target) == false )
			{
				Debug.LogError("CordPack.ReplyTo(): No such Id: " + cordId);
				return; 
			}
			ReplyTo(target, req);
		}

		#region Message Handler
		/// <summary>
		/// 종료 메시지 핸들러
		/// </summary>
		[HandlerAttribute][MethodImpl(MethodImplOptions.NoInlining)]
		void Handler(StopCall msg)
		{
			// The flag is only read between loop steps, so the loop exits at the next check and
			// not in the middle of a step.
			stopCommanded = true;
		}
		#endregion

		#region Thread entry and utility

		// 쓰레드 진입점
		[MethodImpl(MethodImplOptions.NoInlining)]
		void Main()
		{
			// 쓰레드 초기화
			AllocateTls();
			// The system modules are installed before OnInitialize, so a subclass can already find
			// CordManageModule and DPCModule there. The Cord's own handlers, including StopCall,
			// are registered last.
			InstallSystemModules();
			OnInitialize();
			Dispatcher.RegisterMethods(this, null, false);

			// Each pass runs the bridged requests, then the delayed queue, then channels, modules,
			// chores and the subclass Update. The stop check after each of the first two steps
			// lets a StopCall handled there end the loop before the rest of the pass runs.
			for ( ; ; )
			{
				// 스택에 쌓인 요청 처리
				Bridge.Update();
				if ( stopCommanded )
					break;

				// 지연 큐의 수신 처리
				DelayedMessageQueue.DispatchAll(Dispatcher);
				if ( stopCommanded )
					break;

				// 채널 시스템 업데이트 처리
				ChannelMaster.Update();

				// 모듈 시스템 업데이트 처리
				ModuleManager.Update();

				// Chore 소집
				ChoreScheduler.Service();

				// 본 쓰레드 루프 처리
				Update();

				// A polling Cord never blocks on its queue. With SleepInterval at -1 it spins
				// without yielding, and 0 gives up the rest of the time slice on each pass.
				if ( Polling )
				{
					if ( SleepInterval >= 0 )
						Thread.Sleep(SleepInterval);
					continue;
				}
				// A non-polling Cord blocks here until something signals its queue event or its
				// next delayed message is due; otherwise it stays parked, along with its chores and
				// module updates.
				WaitMessage();
			}

			// 쓰레드 소멸
			GameSystem.CordPack.Unregister(this);
			UnregisterAllModules();
			Dispatcher.UnregisterMethods(this, null, false);

			Cleanup(false);
			ReleaseTls();
		}
		#endregion
		
		#region Start and Stop
		/// <summary>
		/// 쓰레드 시작하기
		/// </summary>
		/// <param name="name">쓰레드의 이름</param>
		/// <returns>시작 가능 상태이면</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Run(string name = null)
		{
			// Checking IsRunning stops a second Run while a stop is still pending. Once
			// stopCommanded is set and the old thread is still alive, thread.Start is reached, and
			// the Thread class rejects a thread that has already been started.
			if ( IsRunning )
			{
				Debug.LogError("Cord.Run(): Already Running: " + GetType().FullName + " / " + Id + " / " + Name);
				return false;
			}

			Name = name;
			// The Cord is registered before the thread starts, so DispatchTo and RequestTo by Id
			// can reach it even before its loop begins. If registration fails, Run returns false
			// and the thread is not started.
			if ( GameSystem.CordPack.Register(this) == false )
				return false;
			thread.Start();
			return true;
		}

		/// <summary>
		/// 쓰레드를 안전하게 중지시킨다.
		/// </summary>
		/// <returns>중지 가능 상태이면</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Stop()
		{
			if ( IsRunning == false )
			{
				Debug.LogError("Cord.Stop(): It is already stopping: " + GetType().FullName + " / " + Id + " / " + Name);
				return false;
			}
			// The stop is queued and not applied directly, so the Cord finishes the step it is in.
			// The StopCall is handled on the Cord's own thread the next time the bridge or queue
			// is processed.
			Queue.EnqueueDispatch(null, null, new StopCall(), null);
			return true;
		}

		/// <summary>
		/// 쓰레드를 강제로 중지시킨다.(웬만하면 이 함수를 이용하지 않는게 좋다)
		/// </summary>
		/// <returns>중지 가능 상태이면</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Abort()
		{
			if ( IsRunning == false )
			{
				Debug.LogError("CordPack.Stop(): It is already stopping: " + GetType().FullName + " / " + Id + " / " + Name);
				return false;
			}
			// After the abort, cleanup runs on the calling thread instead of the Cord's thread,
			// with abort set to true. The Cord's slot is never cleared, and the handlers are not
			// unregistered the way the normal shutdown does it.
			thread.Abort();

			// 기타 References 해제
			Cleanup(true);
			GameSystem.CordPack.Unregister(this);
			return true;
		}

		/// <summary>
		/// 객체를 등록한다.
		/// </summary>
		/// <param name="obj">등록할 객체</param>
		/// <param name="overrideFilter">싱글톤일 경우, 해당 싱글톤을 찾는 다른 클라이언트들로부터 이 필터로 보이게 한다.(디폴트는 obj.GetType())</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RegisterObject(object obj, object overrideFilter = null)
		{
			// Injection happens before handler registration, so handlers never see an object whose
			// injected members are not set yet. UnregisterObject undoes these steps in reverse
			// order.
			TypeCatalog.Inject(obj);
			PartCatalog.Inject(obj);
			Dispatcher.RegisterMethods(obj, overrideFilter, false);
		}

		/// <summary>
		/// 객체를 등록해 제거한다.
		/// </summary>
		/// <param name="obj">해제할 객체</param>
		/// <param name="overrideFilter">싱글톤일 경우, 해당 싱글톤을 찾는 다른 클라이언트들로부터 이 필터로 보이게 한다.(디폴트는 obj.GetType())</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UnregisterObject(object obj, object overrideFilter = null)
		{
			Dispatcher.UnregisterMethods(obj, overrideFilter, false);
			PartCatalog.Uninject(obj);
			TypeCatalog.Uninject(obj);
		}
		#endregion

		#region Modules
		/// <summary>
		/// 모듈을 등록한다.
		/// </summary>
		/// <param name="module">등록할 모듈</param>
		/// <param name="priority">모듈에 전파되는 메시지의 처리 우선권? 디폴트는 ModulePriority.Default</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RegisterModule(IModule module, ModulePriority priority = ModulePriority.Default)
		{
			RegisterModule(module, (int)priority);
		}

		/// <summary>
		/// 모듈을 등록한다.
		/// </summary>
		/// <param name="module">등록할 모듈</param>
		/// <param name="priority">모듈에 전파되는 메시지의 처리 우선권? 0이 우선권이 제일 높고 높아질 수록 낮아진다.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RegisterModule(IModule module, int priority)
		{
			// The module is registered in TypeCatalog before injection, so other types can find it
			// by type. ModuleManager.Add comes last, so the module's first update happens after
			// its handlers are in place.
			TypeCatalog.Register(module, null);
			TypeCatalog.Inject(module);
			Dispatcher.RegisterMethods(module, null, false);
			ModuleManager.Add(module, priority);
		}

		/// <summary>
		/// 모듈을 등록 해제한다.
		/// </summary>
		/// <param name="module">등록 해제할 모듈</param>
		/// <returns>모듈이 등록되어 있었으면 true 아니면 false</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool UnregisterModule(IModule module)
		{
			// When ModuleManager does not hold the module, the method returns false without
			// touching the Dispatcher or TypeCatalog. This keeps an unregister from undoing
			// entries that a register never made.
			if ( ModuleManager.Remove(module) == false )
				return false;
			Dispatcher.UnregisterMethods(module, null, false);
			TypeCatalog.Uninject(module);
			TypeCatalog.Unregister(module, null);
			return true;
		}

		/// <summary>
		/// 모듈을 등록 해제한다.
		/// </summary>
		/// <typeparam name="TModule">등록 해제할 모듈 타입</typeparam>
		/// <returns>모듈이 등록되어 있었으면 true 아니면 false</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool UnregisterModule<TModule>() where TModule : class, IModule
		{
			TModule module = FindModule<TModule>();
			if ( module == null )
				return false;
			return UnregisterModule(module);
		}

		/// <summary>
		/// 모듈을 찾는다.
		/// </summary>
		/// <typeparam name="TModule">찾을 모듈</typeparam>
		/// <returns>찾은 모듈</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TModule FindModule<TModule>() where TModule : class, IModule
		{
			return ModuleManager.Find<TModule>();
		}
		#endregion
		 
		#region Cord virtual interface
		/// <summary>
		/// 초기화 이벤트 핸들러
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnInitialize()
		{ }

		/// <summary>
		/// 해체 이벤트 핸들러
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnCleanup()
		{ }

		/// <summary>
		/// 메인 루프 갱신 핸들러
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void Update()
		{ }
		#endregion

		#region Cord internal private interface
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InstallSystemModules()
		{
			RegisterModule(new CordManageModule(), ModulePriority.Default);
			RegisterModule(new DPCModule(), ModulePriority.Default);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WaitMessage()
		{
			// The event is created only on the first wait and is signalled at creation, so the
			// first wait returns at once and the loop runs one extra pass.
			while ( queuedEvent == null )
			{
				queuedEvent = new AutoResetEvent(true);
				Queue.SetQueueEvent(queuedEvent);
			}
			// The wait ends when the queue signals the event, for example when Stop enqueues a
			// StopCall, or when the earliest delayed message is due; with none delayed it has no
			// limit (-1).
			Queue.WaitQueueEvent(DelayedMessageQueue.MillisecondsUntilNext());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AllocateTls()
		{
			Thread.SetData(slot, this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseTls()
		{
			Thread.SetData(slot, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseQueuedEvent()
		{
			// This runs at most once, because queuedEvent is set to null inside the body. The
			// queue is detached before Close, so it is not left holding a closed handle.
			while ( queuedEvent != null )
			{
				Queue.SetQueueEvent(null);
				queuedEvent.Close();
				queuedEvent = null;
			}
		}

		/// <summary>
		/// 등록된 모든 모듈을 제거하기
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UnregisterAllModules()
		{
			int index;
			// The loop walks backwards because each UnregisterModule call removes an entry from
			// Modules, which would otherwise shift the indices still to be visited. Later modules
			// are therefore removed first.
			for ( index = ModuleManager.Modules.Count - 1; index >= 0; --index )
				UnregisterModule(ModuleManager.Modules[index].Module);
		}

		/// <summary>
		/// 하부클래스 해체
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Cleanup(bool abort = false)
		{
			// The subclass hook runs first, while chores, modules and the catalogs still exist.
			// The queue event is released last, after every consumer has been cleaned up.
			OnCleanup();
			ChoreScheduler.Cleanup();
			ModuleManager.Cleanup(abort);

			PartCatalog.Cleanup();
			TypeCatalog.Cleanup();
			ChannelMaster.Cleanup();
			Bridge.Cleanup();
			DelayedMessageQueue.Clear();
			Dispatcher.Cleanup();
			ReleaseQueuedEvent();
		}
		#endregion
	}

	public static class CordExtMethod
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Dispatcher GetDispatcher(this Cord cord)
		{
			// A null Cord means the caller is on a thread without a Cord. All of these helpers
			// then return the GameSystem-wide instance.
			return cord == null ? GameSystem.Dispatcher : cord.Dispatcher;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DelayedMessageQueue GetDelayedQueue(this Cord cord)
		{
			return cord == null ? GameSystem.DelayedMessageQueue : cord.DelayedMessageQueue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MessageBridgeQueue GetQueue(this Cord cord)
		{
			return cord == null ? GameSystem.Queue : cord.Queue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MessageBridge GetBridge(this Cord cord)
		{
			return cord == null ? GameSystem.Bridge : cord.Bridge;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreScheduler GetChoreScheduler(this Cord cord)
		{
			return cord == null ? GameSystem.ChoreScheduler : cord.ChoreScheduler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChoreInstructionDepot GetChoreInstuctionDepot(this Cord cord)
		{
			return cord == null ? GameSystem.ChoreInstructionDepot : cord.ChoreInstructionDepot;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ModuleManager GetModuleManager(this Cord cord)
		{
			return cord == null ? GameSystem.ModuleManager : cord.ModuleManager;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChannelMaster GetChannelMaster(this Cord cord)
		{
			return cord == null ? GameSystem.ChannelMaster : cord.ChannelMaster;
		}
	}
}
