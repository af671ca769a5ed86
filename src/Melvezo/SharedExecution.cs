/*
 * Runs one background thread that waits on a set of wait handles and runs the action paired with
 * whichever handle is signaled. Register and Unregister can be called from any thread: they queue
 * add or remove requests in newRoutines under newRoutineLock and set the new-routine event. The
 * worker thread then merges those requests into routines and rebuilds the handle array it waits
 * on. Initialize must run before Register or Unregister. Cleanup signals the exit event and polls
 * until the worker has torn itself down, aborting it after a timeout.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

namespace Melvezo
{
	public class SharedExecution
	{
		/// <summary>
		/// Values are slots in entireHandles: slots 0 and 1 hold the two command events, and
		/// routine i sits at slot RoutineBase + i, that is 2 + i.
		/// </summary>
		private enum Index
		{
			ExitCommand = 0,
			NewServiceCommand,
			RoutineBase,
		}

		public class Routine
		{
			public WaitHandle Handle;
			public Action Action;
			/// <summary>
			/// Marks a queued request as a removal rather than an addition.
			/// </summary>
			public bool Delete;
		}
		
		private bool threadTerminated = false;
		private Thread thread = null;
		private AutoResetEvent exitCommandEvent = null;
		private AutoResetEvent newRoutineCommandEvent = null;
		private object newRoutineLock = new object();
		private List<Routine> newRoutines = new List<Routine>();
		private WaitHandle[] entireHandles = null;
		private List<Routine> routines = new List<Routine>();
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Initialize()
		{
			// Returns early when IsThreadSupported is false. The Register error text treats that
			// case as a platform without threads.
			if (UnityPlatform.IsThreadSupported == false)
				return false;
			
			// The check and the thread creation share one lock, so a second call returns false and
			// no second thread is started.
			lock (newRoutineLock)
			{
				if (IsInitialized)
					return false;

				exitCommandEvent = new AutoResetEvent(false);
				newRoutineCommandEvent = new AutoResetEvent(false);
				threadTerminated = false;
				thread = new Thread(new ThreadStart(MainWrap));
				thread.Name = "SharedExecution";
				thread.Start();
			}

			return true;
		}
		
		public bool IsInitialized
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (thread != null); }
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Cleanup(float waitTime = 0.2f)
		{
			if (UnityPlatform.IsThreadSupported == false)
				return;
			
			lock (newRoutineLock)
			{
				if (IsInitialized == false)
					return;
				
				if (newRoutines.Count > 0)
					Debug.LogWarning("SharedExecution.ThreadCleanup(): Remained newRoutines.Count: " + newRoutines.Count);

				newRoutines.Clear();
				exitCommandEvent.Set();

				// A waitTime of zero or less falls back to 0.2. The loop spins on threadTerminated
				// while still holding newRoutineLock.
				TimeTracker timeTracker = TimeTracker.Create((waitTime > 0f) ? waitTime : 0.2f, ClockType.DateTime);
				while (threadTerminated == false)
				{
					if (timeTracker.IsIntervalOver)
					{
						Debug.LogError("SharedExecution.Cleanup(): Thread not exited. Abort.");
						// Once the thread is aborted, ThreadCleanup runs here on the calling
						// thread, closing the events and setting threadTerminated.
						thread.Abort();
						ThreadCleanup();
						break;
					}

					Thread.Sleep(0);
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Register(WaitHandle handle, Action action)
		{
			if (UnityPlatform.IsThreadSupported == false)
			{
				Debug.LogError("SharedExecution.Register(): WebGL doesn't support Thread");
				return;
			}
			
			if (handle == null || action == null)
			{
				Debug.LogError("SharedExecution.Register(): Invalid Parameters");
				return;
			}

			Routine routine = new Routine();
			routine.Handle = handle;
			routine.Action = action;
			
			lock (newRoutineLock)
			{
				if (IsInitialized == false)
				{
					Debug.LogError("SharedExecution.Register(): Accessing after cleaning up.");
					return;
				}

				newRoutines.Add(routine);
				newRoutineCommandEvent.Set();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Unregister(WaitHandle handle, Action action)
		{
			if (UnityPlatform.IsThreadSupported == false)
			{
				Debug.LogError("SharedExecution.Unregister(): WebGL doesn't support Thread");
				return false;
			}
			
			if (handle == null || action == null)
			{
				Debug.LogError("SharedExecution.Register(): Invalid Parameters");
				return false;
			}
			
			Routine routine = new Routine();
			routine.Handle = handle;
			routine.Action = action;
			routine.Delete = true;

			lock (newRoutineLock)
			{
				if (IsInitialized == false)
				{
					Debug.LogError("SharedExecution.Register(): Accessing after cleaning up.");
					return false;
				}
				
				// A pending entry with the same handle, whether an add or a delete, is dropped
				// instead of queuing a removal. Only the handle is compared, not the action.
				for (int i = 0; i < newRoutines.Count; i++)
				{
					Routine target = newRoutines[i];

					if (target.Handle == routine.Handle)
					{
						newRoutines.RemoveAt(i);
						return true;
					}
				}
				
				newRoutines.Add(routine);
				newRoutineCommandEvent.Set();
			}
			
			return true;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void MainWrap()
		{
			try
			{
				Main();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Main()
		{
			PrepareHandles();

			while (true)
			{
				// When several handles are signaled, WaitAny reports the lowest index. Exit
				// therefore wins over new-routine commands, and those win over routines.
				int waitResult = WaitHandle.WaitAny(entireHandles);
				
				if (waitResult == (int)Index.ExitCommand)
				{
					ThreadCleanup();
					return;
				}

				if (waitResult == (int)Index.NewServiceCommand)
				{
					MergeServiceCalls();
					PrepareHandles();
					continue;
				}
				
				// With three routines the array has length 5, so a waitResult of 4 gives
				// routineIndex 2.
				int routineIndex = waitResult - (int)Index.RoutineBase;
				Routine routine = routines[routineIndex];
				
				try
				{
					routine.Action();
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
					// A routine whose action throws is dropped and the array rebuilt, so its
					// handle is no longer waited on.
					routines.RemoveAt(routineIndex);
					PrepareHandles();
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PrepareHandles()
		{
			// The array is rebuilt whole each time, with length RoutineBase plus routines.Count,
			// so routine slots stay in step with routines.
			entireHandles = new WaitHandle[(int)Index.RoutineBase + routines.Count];
			entireHandles[(int)Index.ExitCommand] = exitCommandEvent;
			entireHandles[(int)Index.NewServiceCommand] = newRoutineCommandEvent;
			
			for (int i = 0; i < routines.Count; i++)
				entireHandles[(int)Index.RoutineBase + i] = routines[i].Handle;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void MergeServiceCalls()
		{
			lock (newRoutineLock)
			{
				for (int i = 0; i < newRoutines.Count; i++)
				{
					Routine newRoutine = newRoutines[i];
					
					// A removal deletes the first routine with the same handle. If none is found,
					// it only logs an error.
					if (newRoutine.Delete)
					{
						bool isSucceed = false;

						for (int j= 0; j < routines.Count; j++)
						{
							Routine oldRoutine = routines[j];
							
							if (oldRoutine.Handle == newRoutine.Handle)
							{
								routines.RemoveAt(j);
								isSucceed = true;
								break;
							}
						}

						if (isSucceed == false)
							Debug.LogError("SharedExecution.MergeServiceCalls(): Failed to unregister");
					}
					else
						routines.Add(newRoutine);
				}
				
				// Cleared under the same lock Register uses, so requests added after this point
				// wait for the next signal.
				newRoutines.Clear();
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ThreadCleanup()
		{
			if (exitCommandEvent != null)
			{
				exitCommandEvent.Close();
				exitCommandEvent = null;
			}

			if (newRoutineCommandEvent != null)
			{
				newRoutineCommandEvent.Close();
				newRoutineCommandEvent = null;
			}

			if (routines.Count > 0)
			{
				Debug.LogWarning("SharedExecution.ThreadCleanup(): Remained routines.Count: " + routines.Count);
				routines.Clear();
			}

			// A null thread makes IsInitialized false. threadTerminated is set last and ends the
			// wait loop in Cleanup.
			thread = null;
			threadTerminated = true;
		}
	}
}
