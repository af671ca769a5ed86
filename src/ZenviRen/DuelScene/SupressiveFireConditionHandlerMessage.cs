/*
 * Condition handler message that carries a condition ID alongside its base fields.
 */
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class SupressiveFireConditionHandlerMessage : TriggerPresentationMessageBase
	{
		public int ConditionID;
	}
}
