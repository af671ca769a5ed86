/*
 * Base for one JSON take: TakeName picks the nested class to build, and CreateShots writes that
 * take's part into the mission.
 */
using Newtonsoft.Json;

namespace ZenviRen.StageFactory
{
    public abstract class WaveTakeBase
    {
        [JsonProperty]
        public string TakeName;

        string path;

        /// <summary>
        /// Path is not read from JSON; only SetPath fills it.
        /// </summary>
        [JsonIgnore]
        public string Path { get => path; private set => path = value; }

        public void SetPath(string path) { Path = path; }

        public abstract void CreateShots(WaveFactory factory, MissionInstructionData mission);
    }
}
