/*
 * SupressiveFire message with no fields beyond those of its base.
 */
using UnityEngine;
using ZenviRen.Data;
using EvtaRel;
using Melvezo;

namespace ZenviRen.DuelScene
{
	public class SupressiveFireTriggerMessage	: TriggerPresentationMessageBase
	{
	}
}
