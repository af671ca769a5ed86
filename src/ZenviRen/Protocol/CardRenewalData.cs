/*
 * Marks one card, under a string index, for the window from StartTime to EndTime.
 */
using System;
using EvtaRel;

namespace ZenviRen.Protocol
{
    public class CardRenewalData
    {
        public string Index;
        public CardName name;
        public DateTime StartTime;
        public DateTime EndTime;
    }
}
