/*
 * Extends the .NET WeakReference so that a Unity object counts as dead once IsDestroyed reports it
 * destroyed, even before it is garbage collected. The generic subclass adds a typed Target that
 * yields null when the held object is not a T.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace IxmeZa
{
	[Serializable]
	public class UnityWeakReference : WeakReference
	{
		public override bool IsAlive
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Null and non-Unity targets use the plain .NET liveness check.
				if (!(base.Target is UnityEngine.Object))
				{
					return base.IsAlive;
				}
				UnityEngine.Object target = (UnityEngine.Object)base.Target;
				if (!base.IsAlive)
				{
					return false;
				}
				return !target.IsDestroyed();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public UnityWeakReference(object obj)
			: base(obj)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public UnityWeakReference(object obj, bool track)
			: base(obj, track)
		{
		}

	}

	[Serializable]
	public class WeakReference<T> : UnityWeakReference where T : class
	{
		public new T Target
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.Target as T;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.Target = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public WeakReference(T obj)
			: base(obj)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public WeakReference(T obj, bool track)
			: base(obj, track)
		{
		}

	}
}
