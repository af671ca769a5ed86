/*
 * Waits for the first of several message types on the current Cord's dispatcher. Kind<T> registers
 * one handler per type. The first matching message is stored in Message, the other registrations
 * are removed, and the signal triggers. Expire adds a timeout as a delayed Expired message. The
 * generic subclasses only add typed accessors that cast Message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;


namespace Melvezo
{


public class ChoreSignalMessages<T1, T2> : ChoreSignalMessages where T1 : MessageBase where T2 : MessageBase
{
	
	public T1 Message1
	{
		get
		{
			// Null unless the message that fired was a T1, so callers check which of the
			// properties is non-null.
			return GetMessage<T1>();
		}
	}
	
	public T2 Message2
	{
		get
		{
			return GetMessage<T2>();
		}
	}
}


public class ChoreSignalMessages<T1, T2, T3> : ChoreSignalMessages where T1 : MessageBase where T2 : MessageBase where T3 : MessageBase
{
    
	
	public T1 Message1
	{
		get
		{
			return GetMessage<T1>();
		}
	}
	
	public T2 Message2
	{
		get
		{
			return GetMessage<T2>();
		}
	}
	
	public T3 Message3
	{
		get
		{
			return GetMessage<T3>();
		}
	}
}


public class ChoreSignalMessage<T> : ChoreSignalMessages where T : MessageBase
{
    
    [MethodImpl(MethodImplOptions.NoInlining)]
	public ChoreSignalMessage()
	{
	}
	
	public T Message
	{
		get
		{
			return GetMessage<T>();
		}
	}
	
}


public class ChoreSignalMessages : ChoreSignal
{

	[MethodImpl(MethodImplOptions.NoInlining)]
	public ChoreSignalMessages()
	{
		entries = new List<Entry>();
		// Handlers are registered on the dispatcher of the Cord that waits.
		dispatcher = Cord.GetCurrentDispatcher();
	}
	
	public class Expired : MessageBase
	{
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Expired()
		{
		}
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Kind<T>(object filter = null, HandlerPriority priority = HandlerPriority.Default)
	{
		Kind<T>(filter, (int)priority);
	}
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Kind<T>(object filter, int priority)
	{
		Entry entry = new Entry();
		entry.Type = typeof(T);
		entry.Filter = filter;
		entry.Desc = HandlerDesc.From(priority, ChoreScheme.MultipleManaged, DispatchKind.Dispatch, true);
		
		entries.Add(entry);
		// The entry keeps the exact filter and desc because UnregisterAll must pass the same
		// values to remove this registration.
		dispatcher.Register(entry.Type, new Action<MessageCore>(Handler), filter, entry.Desc);
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Expire(float time)
	{
		for (int i = 0; i < entries.Count; i++)
		{
			var entry = entries[i];

			// An existing Expired entry means a timeout is already scheduled, so a second call
			// logs an error and adds nothing.
			if (entry.Type == typeof(Expired))
			{
				Debug.LogError("ChoreSignalMessages.Expire(): DO NOT Call Expire() twice");
				return;
			}
		}

		// The handler is filtered on this signal, and the delayed dispatch passes this as its
		// filter, so only this signal's own Expired message wakes it.
		Kind<Expired>(this);
		Cord.DelayedDispatch(time, new Expired(), this);
	}
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void Cancel()
	{
		// Passing null removes every entry, because no entry's Type is null.
		UnregisterAll(null);
		base.Cancel();
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	public T GetMessage<T>() where T : MessageBase
	{
		return Message as T;
	}

	
	public MessageBase Message;
	
	
	public bool IsExpired
	{
		get
		{
			return Message is Expired;
		}
	}
	
	
	private List<Entry> entries;
	
	/// <summary>
	/// Kept so that UnregisterAll removes handlers from the same dispatcher they were added to.
	/// </summary>
	private Dispatcher dispatcher;

	
	private struct Entry
	{
		public Type Type;
		public object Filter;
		public HandlerDesc Desc;
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	private void Handler(MessageCore msg)
	{
		Message = msg as MessageBase;
		// Skips entries of the arriving message's type and unregisters the rest, so other kinds no
		// longer reach this signal; entries is cleared either way.
		UnregisterAll(msg.GetType());
		Trigger();
	}
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void UnregisterAll(Type exceptType)
	{
		for (int i = 0; i < entries.Count; i++)
		{
			var entry = entries[i];
			if (entry.Type == exceptType)
			{
				continue;
			}

			bool result = dispatcher.Unregister(entry.Type, new Action<MessageCore>(Handler), entry.Filter, entry.Desc);
			if (result == false)
			{
				Debug.LogError("ChoreSignalMessages.UnregisterAll(): Fail to unregister: " + entry.Type.Name);
			}
		}
		
		entries.Clear();
	}
}


}
