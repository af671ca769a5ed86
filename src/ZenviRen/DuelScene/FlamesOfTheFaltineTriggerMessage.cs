/*
 * Marker message for the FlamesOfTheFaltine trigger; it adds no fields.
 */
using EvtaRel;

using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
	public class FlamesOfTheFaltineTriggerMessage : TriggerPresentationMessageBase
	{
	}
}
