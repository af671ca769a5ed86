/*
 * A module that removes its UI children when the application runs headless. It logs a numbered
 * line whenever its time tracker reports a period over. Its lifecycle callbacks and
 * InitialExecution handlers only write log lines.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public class ProtoServerModule : Module
	{
		private int seq;

		/// <summary>
		/// Root of the server's status UI in the scene.
		/// </summary>
		[SceneObject("UIRoot")]
		private GameObject uiRoot;
		/// <summary>
		/// The tracker is created with a period of 5.0 on the DateTime clock. It is polled once per
		/// Update.
		/// </summary>
		private TimeTracker tracker = TimeTracker.Create(5.0f, ClockType.DateTime);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnRegistered()
		{
			if (ApplicationEx.IsHeadless)
			{
				// Only the children under uiRoot are cleared, and the root object itself stays.
				// uiRoot must be bound from the scene by the time OnRegistered runs.
				uiRoot.transform.ClearChildren();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Update()
		{
			if (tracker.IsPeriodOver)
			{
				// seq is post-incremented, so successive lines show 0, 1, 2 and so on.
				Debug.Log("Periodic Text: " + seq++);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnUnregistering()
		{
			Debug.Log("ProtoServerModule.OnUnregistering(): ");
		}

		/// <summary>
		/// Each [Handler] overload is chosen by its InitialExecution message type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		void Handler(InitialExecution.Awaked msg)
		{
			Debug.Log("ProtoServerModule.Handler(Awaked): ");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		void Handler(InitialExecution.Started msg)
		{
			Debug.Log("ProtoServerModule.Handler(Started): ");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		void Handler(InitialExecution.Quitting msg)
		{
			Debug.Log("ProtoServerModule.Handler(Quitting): ");
		}



	}
}
