/*
 * A marker condition with no duration and no processing overrides here; it carries only the source
 * card and condition ids, which Clone copies.
 */
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel
{
	public class MirrorImageCondition : Condition
	{
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MirrorImageCondition(int sourceCardId, int conditionId) : 
				base(sourceCardId, conditionId, null)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			return new MirrorImageCondition(this.SourceCardId, this.ConditionId);
		}
	}
}
