using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class PlayRemoveConditionActionShot : TriggerShotBase
	{
	}
}
