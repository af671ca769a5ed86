/*
 * Declares empty trigger message and shot types that add no fields, messages or timing beyond
 * their base classes.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;
using EvtaRel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class BlackPantherTriggerMessage : TriggerPresentationMessageBase { }

    public class BlackPantherTriggerShot : TriggerShotBase
    {
    }
}
