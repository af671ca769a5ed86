/*
 * Two marker messages for the Elektra trigger, queued before and after its slashes; neither adds
 * fields.
 */
using EvtaRel;

using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class ElecktraPreTriggerMessage : TriggerPresentationMessageBase
    {
        
    }

    public class ElecktraPostTriggerMessage : TriggerPresentationMessageBase
    {

    }
}
