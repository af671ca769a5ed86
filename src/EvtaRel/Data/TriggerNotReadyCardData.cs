/*
 * Empty class with no members, carrying no data of its own.
 */
using EvtaRel.Duel;

namespace EvtaRel.Data
{
    public class TriggerNotReadyCardData
    {
    }
}
