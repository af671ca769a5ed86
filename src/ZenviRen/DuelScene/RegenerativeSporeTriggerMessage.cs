/*
 * Marker message for the RegenerativeSpore trigger; it adds no fields.
 */
using EvtaRel;

using System.Runtime.CompilerServices;
namespace ZenviRen.DuelScene
{
    public class RegenerativeSporeTriggerMessage : TriggerPresentationMessageBase
    {
	}
}
