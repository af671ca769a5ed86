/*
 * Chapter record: number, a from/to mission id pair, and a difficulty string.
 */
using Newtonsoft.Json;

namespace ZenviRen.Protocol
{
    public class SpecialMissionChapterData
    {
        public int ChapterNumber;
        public string MissionIdFrom;
        public string MissionIdTo;
        public string Difficulty;
    }
}
