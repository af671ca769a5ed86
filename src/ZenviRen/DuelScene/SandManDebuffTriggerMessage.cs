/*
 * Debuff message that adds no fields to its base.
 */
using UnityEngine;

using ZenviRen.Data;
using Melvezo;


namespace ZenviRen.DuelScene
{
	public class SandManDebuffTriggerMessage : TriggerPresentationMessageBase
	{
	}
}
