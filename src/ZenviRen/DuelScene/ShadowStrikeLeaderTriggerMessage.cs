/*
 * Lists the leaders the shadow strike damages, with the trigger data and the IsFromMyPlayer flag
 * passed through from the shot.
 */
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
	public class ShadowStrikeLeaderTriggerMessage : PresentationMessageBase
	{
        public System.Collections.Generic.List<Leader> LeaderTargets;

		public TriggerPresentationData Trigger;
		public bool IsFromMyPlayer;
	}
}
