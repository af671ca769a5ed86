/*
 * Forwards Unity's 3D and 2D collision callbacks from the GameObject it sits on to a receiver as
 * messages. Each callback puts the Collision or Collision2D into the message object for that event
 * kind, passes it to Deliver, then clears the field again. The static constructor creates these
 * six message objects once, and every CollisionAssistant instance shares them, so a receiver
 * should read the contact during delivery and not keep the message.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

using Melvezo;

namespace Melvezo
{
	[AddComponentMenu("SUF/Assistant/CollisionAssistant")]
	/// <summary>
	/// New script type will made ex) class ExtendedClass : CollisionAssistant
	/// </summary>
	public partial class CollisionAssistant : UnityAssistantBase
	{
		/// <summary>
		/// Base for Enter, Stay and Exit, whose Collision field is set only while Deliver runs.
		/// </summary>
		public class MessageBase3D : MessageBase
		{
			public Collision Collision;
			[MethodImpl(MethodImplOptions.NoInlining)]
			public MessageBase3D() { }
		}

		/// <summary>
		/// 2D counterpart of MessageBase3D, used by Enter2D, Stay2D and Exit2D.
		/// </summary>
		public class MessageBase2D : MessageBase
		{
			public Collision2D Collision;
			[MethodImpl(MethodImplOptions.NoInlining)]
			public MessageBase2D() { }
		}

		public class Enter : MessageBase3D
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Enter() { }
		}

		public class Exit : MessageBase3D
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Exit() { }
		}

		public class Stay : MessageBase3D
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Stay() { }
		}

		public class Enter2D : MessageBase2D
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Enter2D() { }
		}

		public class Exit2D : MessageBase2D
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Exit2D() { }
		}

		public class Stay2D : MessageBase2D
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Stay2D() { }
		}

		/// <summary>
		/// Runs once before the type is first used, so each message object exists before Unity can
		/// call any collision callback.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static CollisionAssistant()
		{
			enterMsg = new Enter();
			exitMsg = new Exit();
			stayMsg = new Stay();
			enter2dMsg = new Enter2D();
			exit2dMsg = new Exit2D();
			stay2dMsg = new Stay2D();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnCollisionEnter(Collision col)
		{
			enterMsg.Collision = col;
			Deliver(enterMsg);
			// Clearing after delivery keeps the shared message from holding this contact until the
			// next callback of the same kind.
			enterMsg.Collision = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnCollisionStay(Collision col)
		{
			stayMsg.Collision = col;
			Deliver(stayMsg);
			stayMsg.Collision = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnCollisionExit(Collision col)
		{
			exitMsg.Collision = col;
			Deliver(exitMsg);
			exitMsg.Collision = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnCollisionEnter2D(Collision2D col)
		{
			enter2dMsg.Collision = col;
			Deliver(enter2dMsg);
			enter2dMsg.Collision = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnCollisionStay2D(Collision2D col)
		{
			stay2dMsg.Collision = col;
			Deliver(stay2dMsg);
			stay2dMsg.Collision = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnCollisionExit2D(Collision2D col)
		{
			exit2dMsg.Collision = col;
			Deliver(exit2dMsg);
			exit2dMsg.Collision = null;
		}

		/// <summary>
		/// Passes the GameObject's transform, so both overloads reach the base SetReceiver through
		/// its Component form.
		/// </summary>
		public static bool SetReceiver(GameObject gameObj, object receiver)
		{
			return UnityAssistantBase.SetReceiver<CollisionAssistant>(gameObj.transform, receiver);
		}

		public static bool SetReceiver(Component compo, object receiver)
		{
			return UnityAssistantBase.SetReceiver<CollisionAssistant>(compo, receiver);
		}
	}
}
