/*
 * Marker message for the Hellstorm trigger; it adds no fields.
 */
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class HellstormTriggerMessage : TriggerPresentationMessageBase
    {

    }
}
