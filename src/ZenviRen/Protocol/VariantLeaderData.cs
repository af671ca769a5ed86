/*
 * Links a leader name to its original leader, given as a string.
 */
namespace ZenviRen.Protocol
{
    public class VariantLeaderData
    {
        public EvtaRel.LeaderName Name;
        public string OriginalLeader;
    }
}
