/*
 * Boom message with no fields beyond those of its base.
 */
using UnityEngine;
using ZenviRen.Data;
using EvtaRel;
using Melvezo;
using DG.Tweening;


namespace ZenviRen.DuelScene
{
	public class WinterSoldierBoomTriggerMessage_Remake : TriggerPresentationMessageBase
	{
	}
}
