using Newtonsoft.Json;

namespace ZenviRen.Protocol
{
    /// <summary>
    /// A static leader record. Its three leader values are kept as raw strings.
    /// </summary>
    public class LeaderData
    {
        public EvtaRel.LeaderName Name;
        public bool Playable;
        public bool GetLeader;
        public int DefaultHp;
        public string LeaderValue1;
        public string LeaderValue2;
        public string LeaderValue3;
        public bool LeaderSkillUsable;
    }
}
