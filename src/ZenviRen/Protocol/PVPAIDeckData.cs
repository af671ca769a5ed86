/*
 * Ties a DeckInfo, with a name and level, to a PVPTrophy value.
 */
using EvtaRel;

namespace ZenviRen.Protocol
{
    public class PVPAIDeckData
    {
        public int PVPTrophy;
        public string Name;
        public int Level;
        public DeckInfo DeckInfo;
    }
}
