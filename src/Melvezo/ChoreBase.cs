/*
 * Abstract chore base that makes subclasses supply a Start routine and lets them override End.
 */
using System.Collections;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public abstract class ChoreBase : Chore
	{
		// 강제 구현
		public abstract IEnumerator Start();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void End(Chore chore)
		{

		}
	}
}
