using UnityEngine;
using System.Runtime.CompilerServices;

using Melvezo;

namespace Melvezo
{
	/// <summary>
	/// It will(must) added within game object.
	/// This Component receiving Unity culled state event 
	/// and deliver to the 'Receiver' as a message. <seealso cref="Melvezo.UnityAssistantBase"/>
	/// </summary>
	[AddComponentMenu("SUF/Assistant/CullAssistant")]
	public partial class CullAssistant : UnityAssistantBase
	{
		#region Message
		/// <summary>
		/// One shared instance reports both becoming visible and becoming invisible, and receivers
		/// read Visible to tell them apart.
		/// </summary>
		public class Culled : MessageBase
		{
			public bool Visible;
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Culled() { }
		}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		static CullAssistant()
		{
			culledMsg = new Culled();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnBecameVisible()
		{
			// Visible is set before each delivery but not cleared after it, so the shared message
			// keeps the last state until the next visibility change.
			culledMsg.Visible = true;
			Deliver(culledMsg);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnBecameInvisible()
		{
			culledMsg.Visible = false;
			Deliver(culledMsg);
		}

		/// <summary>
		/// Passes gameObj.transform to the base, so gameObj must not be null.
		/// </summary>
		public static bool SetReceiver(GameObject gameObj, object receiver)
		{
			return UnityAssistantBase.SetReceiver<CullAssistant>(gameObj.transform, receiver);
		}

		public static bool SetReceiver(Component compo, object receiver)
		{
			return UnityAssistantBase.SetReceiver<CullAssistant>(compo, receiver);
		}
	}
}
