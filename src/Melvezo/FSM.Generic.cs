/*
 * Runs a finite state machine over an enum of states for one context object. Setup reads the
 * context and its part fields through reflection into tables of per-event, per-state handlers,
 * per-state coroutine factories and dispatcher handlers, then enters the start state. Input and
 * Update route events to the current state's handlers, and Updating drives a per-state coroutine
 * where one exists. A SwitchTo made while routing or mid-switch is stored and applied afterwards
 * by CheckNextState, which runs EndState, swaps dispatcher registrations and runs BeginState.
 * Cleanup removes registrations and cleans up parts.
 */
namespace Melvezo
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Net.Sockets;
	using System.Runtime.CompilerServices;
	using System.Security;
	using JetBrains.Annotations;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.SceneManagement;
	using UnityEngine.UI;
	using Debug = UnityEngine.Debug;

	/// <summary>
	/// TState must be an int-based enum: ParseStateType unboxes each value to int, and
	/// BitConvert.Enum32ToInt turns states into the keys used by every table.
	/// </summary>
	public class FSM<TState> : FSM
	where TState : struct
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isInitialized;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private TState prevState;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private TState currentState;

		public bool IsInitialized
		{ [MethodImpl(MethodImplOptions.NoInlining)]
			get => isInitialized;
			[MethodImpl(MethodImplOptions.NoInlining)]
			protected set => isInitialized = value; }
		public TState PrevState
		{ [MethodImpl(MethodImplOptions.NoInlining)]
			get => prevState;
			[MethodImpl(MethodImplOptions.NoInlining)]
			protected set => prevState = value; }
		public TState CurrentState
		{ [MethodImpl(MethodImplOptions.NoInlining)]
			get => currentState;
			[MethodImpl(MethodImplOptions.NoInlining)]
			protected set => currentState = value; }
		/// <summary>
		/// Looked up in the shared name table by currentStateInt, so it follows each completed
		/// switch; an unknown value yields GetOrDefault's default.
		/// </summary>
		public override string CurrentStateName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => stateIntToString.GetOrDefault<int, string>(currentStateInt);
		}

		#region Internal

		/// <summary>
		/// The name tables are static per closed generic type, so every FSM of the same TState
		/// shares them, and they are built once. contextInfo belongs to each FSM and is set by its Parse.
		/// </summary>
		private ClassInfo contextInfo = null;
		private static Dictionary<string, TState> stringToState = null;
		private static Dictionary<int, string> stateIntToString = null;

		private TState nextState;
		private int currentStateInt;
		private int nextStateInt;
		/// <summary>
		/// A switch requested while isSwitching is true; CheckNextState keeps applying it until it
		/// matches nextState, so the last request made during a switch wins.
		/// </summary>
		private TState reservedState;
		private int reservedStateInt;
		private object context = null;
		/// <summary>
		/// True while an event is dispatched; a SwitchTo then only records its target, and
		/// CheckNextState applies it after routing ends.
		/// </summary>
		private bool routing;
		/// <summary>
		/// Recurrent flag of a switch deferred during routing, merged in by the next
		/// CheckNextState.
		/// </summary>
		private bool pendingRecurrent;
		private bool isSwitching;
		/// <summary>
		/// Marks the EndState phase of a switch, so a Cleanup called from an EndState handler does
		/// not route EndState a second time.
		/// </summary>
		private bool isSwitchingInEndState;
		/// <summary>
		/// One StateHandler per event type, each dispatching by state int.
		/// </summary>
		private Dictionary<Type, StateHandler> eventToStateHandler = new Dictionary<Type, StateHandler>();
		/// <summary>
		/// At most one coroutine factory per state; its IEnumerator runs on Updating in place of
		/// that state's Updating handlers.
		/// </summary>
		private Dictionary<int, Func<Updating, IEnumerator>> stateIntToFactory = new Dictionary<int, Func<Updating, IEnumerator>>();
		/// <summary>
		/// Global dispatcher handlers per state, registered only while that state is current.
		/// </summary>
		private Dictionary<int, List<DispatcherHandler>> stateIntToHandlers = new Dictionary<int, List<DispatcherHandler>>();
		/// <summary>
		/// Coroutine of the current state; dropped on each switch and on Cleanup so the next
		/// Updating starts the new state's factory.
		/// </summary>
		private Chore updatingChore = null;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Setup(object contextObj, TState startState)
		{
			// A repeated Setup first tears down the previous run, including its dispatcher
			// registrations and parts.
			if (IsInitialized)
				Cleanup();

			// Parse must run before Assemble, since Assemble reads contextInfo, which Parse sets.
			Parse(contextObj);
			Assemble();

			// Every state slot starts equal, so CheckNextState sees no pending switch.
			PrevState = startState;
			CurrentState = startState;
			nextState = reservedState = startState;
			currentStateInt = BitConvert.Enum32ToInt(startState);
			reservedStateInt = nextStateInt = currentStateInt;
			isSwitching = false;
			pendingRecurrent = false;

			IsInitialized = true;
			Register();
			// Registration happens before Initializing and BeginState are routed so the start
			// state's dispatcher handlers are live during them; a SwitchTo inside these handlers
			// is deferred because routing is true, and applied on the next Input or Update.
			Route(Singleton<Initializing>.Single);
			ResetStateBeginTime();
			Route(Singleton<BeginState>.Single);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Cleanup(bool advanceToEndState = false)
		{
			if (IsInitialized == false)
				return;

			if (TraceStateChange)
			{
				Debug.LogFormat("{0}:{1}: {2} => Cleanup!"
					, this.DebugId
					, typeof(TState).FullName
					, this.CurrentState);
			}

			// EndState is skipped only when Cleanup is reached from an EndState handler during a
			// switch, where routing it again would nest a second EndState.
			if (this.isSwitching == false || isSwitchingInEndState == false)
			{
				if (advanceToEndState)
					Route(Singleton<EndState>.Single);
			}

			// Unregister looks up by currentStateInt, so it removes exactly the set Register added
			// for the current state.
			Unregister();
			Smart.Cleanup(ref this.updatingChore);
			CleanupParts();

			IsInitialized = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Input(object e)
		{
			// Any Updating instance is replaced by the singleton and sent to the Updating
			// overload, so it can drive the state's coroutine.
			if (e.GetType() == typeof(Updating))
				Route(Singleton<Updating>.Single);
			else
				Route(e);
			// Applies a switch that a handler requested during this event.
			CheckNextState();
		}//Input()

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Input<TEvent>()
		where TEvent : Singleton<TEvent>, new()
		{
			Input(Singleton<TEvent>.Single);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Update()
		{
			Route(Singleton<Updating>.Single);
			CheckNextState();
		}//Update()

		#region State Change

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SwitchTo(TState nextState_, bool recurrentable = false)
		{
			// Mid-switch, inside EndState or BeginState handlers, a request only becomes the
			// reservation that CheckNextState chains after the current switch; recurrent requests
			// are refused.
			if (isSwitching)
			{
				if (recurrentable)
				{
					Debug.LogError("FSM.SwitchTo(): Can't switch recurrently while switching. Current: " + this.CurrentState + " / Next: " + this.nextState + " / SwitchTo: " + nextState_);
					return false;
				}

				this.reservedState = nextState_;
				this.reservedStateInt = BitConvert.Enum32ToInt(nextState_);

				// Reserving the state already being switched to changes nothing, so it reports
				// false.
				if (this.reservedStateInt == this.nextStateInt)
				{
					Debug.LogWarning("FSM.SwitchTo(): Already switching. Current: " + this.CurrentState + " / Next: " + this.nextState + " / SwitchTo: " + nextState_);
					return false;
				}

				return true;
			}

			nextState = nextState_;
			// reservedStateInt is aligned with nextStateInt so the chaining loop in CheckNextState
			// starts with no reservation.
			reservedStateInt = nextStateInt = BitConvert.Enum32ToInt(nextState);
			// During routing the switch is deferred and false returned; Input or Update later
			// applies it through CheckNextState.
			if (routing)
			{
				pendingRecurrent = recurrentable;
				return false;
			}

			return CheckNextState(recurrentable);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool SwitchTo(string stateName, bool recurrentable = false)
		{
			if (stringToState.TryGetValue(stateName, out TState state) == false)
			{
				Debug.LogError("FSM.SwitchTo(): No such state: " + stateName);
				return false;
			}

			return SwitchTo(state, recurrentable);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CheckNextState(bool recurrentable = false)
		{
			// Example: in Idle, a handler calls SwitchTo(Idle, true) during routing;
			// pendingRecurrent carries the true here, so the same-state switch still runs EndState
			// and BeginState.
			recurrentable |= pendingRecurrent;
			pendingRecurrent = false;
			if (this.nextStateInt == this.currentStateInt && recurrentable == false)
				return false;

			DoSwitching();

			// Chains reservations made during each switch. Example: switching A to B, B's
			// BeginState calls SwitchTo(C); reserved becomes C while next is B, so one more
			// DoSwitching goes to C. Past MAX_CONT_SWITCHING links it logs an error and stops,
			// still returning true.
			for (var i = 0; this.reservedStateInt != this.nextStateInt; )
			{
				if (++i > MAX_CONT_SWITCHING)
				{
					Debug.LogError("FSM.CheckNextState(): Infinite switching detected.");
					return true; //Fail.
				}

				this.nextState = this.reservedState;
				this.nextStateInt = this.reservedStateInt;
				DoSwitching();
			}

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DoSwitching()
		{
			// The loop body runs once; break lets it exit early when an EndState handler has
			// cleaned up the machine.
			while (true)
			{
				if (TraceStateChange)
				{
					Debug.LogFormat("{0}:{1}: {2} => {3}"
						, this.DebugId
						, typeof(TState).FullName
						, this.CurrentState
						, this.nextState);
				}
				// The old state's coroutine is dropped before EndState so it cannot advance in the
				// new state.
				Smart.Cleanup(ref this.updatingChore);
				isSwitching = true;

				//END CURRENT STATE
				isSwitchingInEndState = true;
				Route(Singleton<EndState>.Single);
				// A Cleanup from an EndState handler ends the switch here, leaving isSwitching set
				// until the next Setup resets it.
				if (IsInitialized == false)
					break;

				// A recurrent switch to the same state keeps its dispatcher registrations;
				// otherwise Unregister must run while currentStateInt still holds the old state,
				// and Register after it holds the new one.
				var doUnregRegNot = this.nextStateInt == this.currentStateInt;
				if (doUnregRegNot == false)
					Unregister();

				//CHANGE CURRENT STATE
				PrevState = CurrentState;
				CurrentState = nextState;

				//BEGIN NEXT STATE
				currentStateInt = nextStateInt;
				if (doUnregRegNot == false)
					Register();
				ResetStateBeginTime();
				// Cleared before BeginState, so a Cleanup from a BeginState handler does route
				// EndState when asked to.
				isSwitchingInEndState = false;
				Route(Singleton<BeginState>.Single);

				//SWITCH COMPLETED
				isSwitching = false;
				break;
			}
		}

		#endregion State Change

		#region State Event Routing, Parsing

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Parse(object obj)
		{
			// Same context: the parsed tables are kept, so a repeated Setup only reassembles parts
			// and resets state.
			if (context == obj)
			{
				return;
			}

			context = obj;
			eventToStateHandler.Clear();
			stateIntToFactory.Clear();
			stateIntToHandlers.Clear();
			// ParseStateType builds the static name tables on first use, then ParseHandlers fills
			// this instance's tables.
			ParseStateType();
			ParseHandlers();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Route(object evt)
		{
			// routing makes SwitchTo defer; it is reset even after a handler throws, because the
			// exception is caught and logged.
			this.routing = true;

			try
			{
				var t = evt.GetType();
				var h = default(StateHandler);

				// Lookup is by the event's exact runtime type, so a handler registered for a base
				// event type is not found for a derived one.
				h = eventToStateHandler.GetOrDefault(t);
				if (h != null)
					h.Dispatch(currentStateInt, evt);
			}
			catch (Exception x)
			{
				Debug.LogException(x);
			}

			this.routing = false;
		}//Route()

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Route(Updating evt)
		{
			this.routing = true;

			// Three cases in order: an active coroutine is advanced; else the state's factory
			// builds one from the Updating singleton and starts it with CustomExecute; else plain
			// Updating handlers are dispatched.
			if (updatingChore != null)
			{
				updatingChore.CustomUpdate();
			}
			else
			{
				var factory = stateIntToFactory.GetOrDefault(currentStateInt);

				if (factory != null)
				{
					updatingChore = Chore.Create(factory.Invoke(Singleton<Updating>.Single));
					updatingChore.CustomExecute();
				}
				else
				{
					try
					{
						var h = eventToStateHandler.GetOrDefault(typeof(Updating));
						if (h != null)
							h.Dispatch(currentStateInt, Singleton<Updating>.Single);
					}
					catch (Exception x)
					{
						Debug.LogException(x);
					}
				}
			}

			this.routing = false;
		}//Route()

		#endregion State Event Routing, Parsing

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ParseStateType()
		{
			// Built once per TState and shared by all instances.
			if (stringToState != null)
				return;

			stringToState = new Dictionary<string, TState>();
			stateIntToString = new Dictionary<int, string>();
			var stateType = typeof(TState);
			var values = Enum.GetValues(stateType);
			for (var i = 0; i < values.Length; ++i)
			{
				var stateValue = values.GetValue(i);
				var stateString = stateValue.ToString();
				// TryAdd keeps the first entry on a repeated name or ordinal and logs instead of
				// throwing.
				if (stringToState.TryAdd(stateString, (TState)stateValue) == false)
				{
					Debug.LogError("FSM.ParseStateType(): " +
						"StateType invalid: " + stateType.FullName);
				}
				// Unboxing the boxed enum value to int works only for an int-based enum.
				if (stateIntToString.TryAdd((int)stateValue, stateString) == false)
				{
					Debug.LogError("FSM.ParseStateType(): " +
						"StateType has same ordinal value: " + stateType.FullName);
				}
			}
		}

		/// <summary>
		/// Pairs method metadata (event type, filter, description) with a delegate bound to its
		/// owner object, for Register and Unregister.
		/// </summary>
		private struct DispatcherHandler
		{
			public ClassInfo.Method Method;
			public Delegate Handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ParseHandlers()
		{
			// Handlers come from the context's own methods and then from each part field's object,
			// all feeding the same tables.
			contextInfo = GetClassInfo(context.GetType(), typeof(TState));
			ParseFSMEventHandler(contextInfo, context);
			ParseDispatcherHandlers(contextInfo, context);

			for (var i = 0; i < contextInfo.Parts.Count; ++i)
			{
				var part = contextInfo.Parts[i];
				var partObj = part.Field.GetValue(context);
				// A null part is skipped here, and likewise in Assemble and CleanupParts.
				if (partObj == null)
				{
					Debug.LogError("FSM.ParseFSMEventHandlers(): " +
						"FSMPart is NULL: " + part.Field.DumpString());
					continue;
				}

				ParseFSMEventHandler(part.Class, partObj);
				ParseDispatcherHandlers(part.Class, partObj);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ParseFSMEventHandler(ClassInfo classInfo, object obj)
		{
			for (var i = 0; i < classInfo.Methods.Count; ++i)
			{
				var method = classInfo.Methods[i];

				if (method.IsDispatcherMessage) continue;

				// With throwOnBindFailure false, a signature mismatch returns null, which is
				// logged and skipped.
				var handler = Delegate.CreateDelegate(method.HandlerType, obj, method.Info, false);
				if (handler == null)
				{
					Debug.LogError("FSM.ParseFSMEventHandlers(): " +
						"CreateDelegate() Failed: " + method.Info.DumpString());
					continue;
				}

				var stateInts = method.StateTypeToStateInts.GetOrDefault(typeof(TState));
				if (stateInts == null) continue;

				if (method.IsChoreHandler)
				{
					for (var j = 0; j < stateInts.Count; ++j)
					{
						// A state keeps its first factory; later ones are logged as duplicates.
						if (stateIntToFactory.TryAdd(stateInts[j], (Func<Updating, IEnumerator>)handler) == false)
						{
							Debug.LogError("FSM.ParseFSMEventHandlers(): " +
								"Handler Duplicated: " + method.Info.DumpString());
							continue;
						}
					}
				}
				else
				{
					// One StateHandler per event type, created on first use and shared across
					// states and owner objects.
					var stateHandler = eventToStateHandler.GetOrDefault(method.EventType) ?? CreateStateHandler(method.EventType);

					for (var j = 0; j < stateInts.Count; ++j)
					{
						if (stateHandler.Add(stateInts[j], handler) == false)
						{
							Debug.LogError("FSM.ParseFSMEventHandlers(): " +
								"Handler Duplicated: " + method.Info.DumpString());
							continue;
						}
					}
				}
			}
		}//ParseFSMEventHandlers()

		[MethodImpl(MethodImplOptions.NoInlining)]
		private StateHandler CreateStateHandler(Type eventType)
		{
			var creator = GetStateHandlerCreator(eventType);
			var handler = creator() as StateHandler;
			eventToStateHandler.Add(eventType, handler);
			return handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ParseDispatcherHandlers(ClassInfo classInfo, object obj)
		{
			var inteHandlerTypes = classInfo.StateIntToDispatcherMethods.GetOrDefault(typeof(TState));
			if (inteHandlerTypes == null)
				return;

			foreach (var pair in inteHandlerTypes)
			{
				var stateInt = pair.Key;
				var methods = pair.Value;
				// Lists are created lazily and appended to, so context and parts add to one list
				// per state.
				var handlers = this.stateIntToHandlers.GetOrDefault(stateInt);

				if (handlers == null)
				{
					handlers = new List<DispatcherHandler>();
					this.stateIntToHandlers.Add(stateInt, handlers);
				}

				for (var i = 0; i < methods.Count; i = unchecked(i + 1))
				{
					var dhandler = new DispatcherHandler();
					dhandler.Method = methods[i];
					dhandler.Handler = DispatcherRegistry.CreateHandler(obj, dhandler.Method.Info);
					handlers.Add(dhandler);
				}
			}
		}//ParseDispatcherHandlers()

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Assemble()
		{
			for (var i = 0; i < contextInfo.Parts.Count; ++i)
			{
				var part = contextInfo.Parts[i];
				// The as cast turns fields that are not FSMPartBase into null, so they are skipped
				// with null parts.
				var obj = part.Field.GetValue(context) as FSMPartBase;
				if (obj == null)
					continue;

				// Every non-null part gets the FSM reference. Only formal parts also receive the context
				// and Setup.
				obj.Fsm = this;

				if (part.Class.IsFormalFSMPart == false)
					continue;

				var formal = obj as FormalFSMPartBase;
				// The context is given before Setup so a formal part can use it there.
				formal.SetContext(context);
				formal.Setup();
			}
		}//Assemble()

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupParts()
		{
			for (var i = 0; i < contextInfo.Parts.Count; ++i)
			{
				var part = contextInfo.Parts[i];
				var obj = part.Field.GetValue(context) as FSMPartBase;
				if (obj != null)
					obj.Cleanup();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Register()
		{
			// Only the current state's dispatcher handlers are live; Unregister must see the same
			// currentStateInt to remove them.
			var handlers = stateIntToHandlers.GetOrDefault(currentStateInt);
			if (handlers == null)
				return;

			for (var i = 0; i < handlers.Count; ++i)
			{
				var handler = handlers[i];
				var method = handler.Method;
				GameSystem.Dispatcher.Register(method.EventType, handler.Handler, method.HandlerAttr.Filter, method.HandlerAttr.Desc);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Unregister()
		{
			var handlers = stateIntToHandlers.GetOrDefault(currentStateInt);
			if (handlers == null)
				return;

			for (var i = 0; i < handlers.Count; ++i)
			{
				var handler = handlers[i];
				var method = handler.Method;
				GameSystem.Dispatcher.Unregister(method.EventType, handler.Handler, method.HandlerAttr.Filter, method.HandlerAttr.Desc);
			}
		}

		#endregion Internal
	}//class FSM

}//namespace Melvezo
