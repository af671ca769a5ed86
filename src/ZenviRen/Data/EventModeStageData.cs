/*
 * A stage record read from JSON, which the repository completes after loading with its group id
 * and position.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Data
{
    public class EventModeStageData : StageDataBase
    {
        /// <summary>
        /// JsonProperty lets the deserializer set this value despite the private setter.
        /// </summary>
        [JsonProperty]
        public int MaxClearCount { get; private set; }
        public string StageGroupId { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetNumber(int number)
            => Number = number;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetStageGroupId(string stageGroupId)
            => StageGroupId = stageGroupId;

        /// <summary>
        /// With MaxClearCount 3, counts 0 to 2 pass and 3 fails; a limit of 0 never passes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsAvailable(int currentClearCount) => currentClearCount < MaxClearCount;
    }
}
