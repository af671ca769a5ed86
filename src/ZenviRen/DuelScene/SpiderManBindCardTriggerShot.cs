using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Component;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class SpiderManBindCardTriggerShot : TriggerShotBase
	{
	}
}
