/*
 * Marker message for the Sif trigger; it adds no fields.
 */
using EvtaRel;

using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
	public class SifTriggerMessage : TriggerPresentationMessageBase
	{
        
	}
}
