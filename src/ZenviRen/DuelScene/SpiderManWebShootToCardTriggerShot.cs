using ZenviRen.Presentation;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
	public class SpiderManWebShootToCardTriggerShot : TriggerShotBase
	{
	}
}
