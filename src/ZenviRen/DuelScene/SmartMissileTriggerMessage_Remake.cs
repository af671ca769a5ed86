/*
 * Missile message with no fields beyond those of its base.
 */
using UnityEngine;

using ZenviRen.Data;
using Melvezo;
using DG.Tweening;
using EvtaRel;

namespace ZenviRen.DuelScene
{
	public class SmartMissileTriggerMessage_Remake : TriggerPresentationMessageBase
	{
	}
}
