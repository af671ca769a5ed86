using UnityEngine;
using System.Runtime.CompilerServices;

using Melvezo;

namespace Melvezo
{
	/// <summary>
	/// It will(must) added within animated GameObject.
	/// This Component receiving Unity Animation event 
	/// and deliver to the 'Receiver' as a message. <seealso cref="Melvezo.UnityAssistantBase"/>
	/// Expected event wheter called only once.
	/// </summary>
	[AddComponentMenu("SUF/Assistant/AnimEventAssistant")]
	public partial class AnimEventAssistant : UnityAssistantBase
	{
		#region Message
		/// <summary>
		/// One shared instance carries every animation event for all AnimEventAssistant objects, so
		/// a receiver must not keep it after Deliver returns.
		/// </summary>
		public class Happend : MessageBase
		{
			public AnimationEvent Event;
			public GameObject GameObj;
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Happend() { }
		}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		static AnimEventAssistant()
		{
			happendMsg = new Happend();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnEvent(AnimationEvent evt)
		{
			// Fields are set just before Deliver and cleared after it, so the shared message never
			// holds an event or object once delivery ends.
			happendMsg.Event = evt;
			happendMsg.GameObj = base.gameObject;
			Deliver(happendMsg);
			happendMsg.Event = null;
			happendMsg.GameObj = null;
		}

		public static bool SetReceiver(GameObject obj, object receiver)
		{
			return UnityAssistantBase.SetReceiver<AnimEventAssistant>(obj.transform, receiver);
		}

		public static bool SetReceiver(Component compo, object receiver)
		{
			return UnityAssistantBase.SetReceiver<AnimEventAssistant>(compo, receiver);
		}
	}
}
