/*
 * Marker message for the Stick trigger, queued once per target; it adds no fields.
 */
using EvtaRel;
using ZenviRen.Presentation;
using ZenviRen.Data;
using static ZenviRen.Data.DB;

using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class StickTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
