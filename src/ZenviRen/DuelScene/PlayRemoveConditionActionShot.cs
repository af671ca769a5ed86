using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class PlayRemoveConditionActionShot : TriggerShotBase
	{
		/// <summary>
		/// Runs the removal callbacks of the condition's targets; removeDuration is how long the
		/// removal effect takes.
		/// </summary>
		public PlayRemoveConditionActionShot(ConditionTriggerExecution execution, float removeDuration = 0f)
		{
			messages.Add(duration, new RemoveConditionPresentationMessage { ConditionTriggerExecution = execution });
			duration += removeDuration;
		}
	}
}
