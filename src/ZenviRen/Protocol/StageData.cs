/*
 * Stage record with id, title, stage number and three reward fields, all held as strings.
 */
using Newtonsoft.Json;

namespace ZenviRen.Protocol
{
    public class StageData
    {
        public string Id;
        public string Title;
        public string FirstWinReward;
        public string RepeatWinReward;
        public string LoseReward;
        public string StageNumber;
    }
}
