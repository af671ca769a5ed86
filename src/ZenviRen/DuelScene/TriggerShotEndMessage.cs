/*
 * Declares a presentation message type that carries no data of its own.
 */
using System.Runtime.CompilerServices;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class TriggerShotEndMessage : PresentationMessageBase
	{
		/// <summary>
		/// The runtime never inlines this empty constructor into its callers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TriggerShotEndMessage()
		{
			
		}
	}
}
