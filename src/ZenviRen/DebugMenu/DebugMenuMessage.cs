/*
 * Message carrying an input name and the player it belongs to.
 */
using EvtaRel;
using Melvezo;

namespace ZenviRen.DebugMenu
{
    public class DebugMenuMessage : MessageBase
    {
        public string InputName { get; set; }
        public PlayerNo Player { get; set; }
    }
}
