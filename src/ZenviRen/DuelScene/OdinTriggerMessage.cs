/*
 * Marker message for the Odin trigger; it adds no fields.
 */
using EvtaRel;

using System.Runtime.CompilerServices;
namespace ZenviRen.DuelScene
{
    public class OdinTriggerMessage : TriggerPresentationMessageBase
    {
	}
}
