using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class SpiderManBindCardTriggerShot : TriggerShotBase
	{
	}
}
