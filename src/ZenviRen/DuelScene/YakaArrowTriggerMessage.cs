/*
 * Declares a trigger message type that adds the card owner's player number to its base fields.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class YakaArrowTriggerMessage : TriggerPresentationMessageBase
    {
        public PlayerNo CardOwner;
    }
    
}
