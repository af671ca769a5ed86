/*
 * Presentation message carrying a single Value flag, named for locking input.
 */
using System.Runtime.CompilerServices;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class InputLock : PresentationMessageBase
	{
		public bool Value;
	}
}
