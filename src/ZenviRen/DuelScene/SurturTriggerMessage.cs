/*
 * Marker message for the Surtur trigger; it adds no fields.
 */
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class SurturTriggerMessage : TriggerPresentationMessageBase
    {
        
    }
}
