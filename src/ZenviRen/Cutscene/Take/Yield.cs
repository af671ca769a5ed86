/*
 * A take that queues a controller yield of the type given in its JSON, and that can never be
 * skipped.
 */
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class Yield : TakeBase
    {
        /// <summary>
        /// This field is private but marked JsonProperty, so Json.NET fills it from the take data;
        /// nothing else sets it.
        /// </summary>
        [JsonProperty]
        private YieldType yieldType;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Yield()
        { }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddYield(yieldType);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool IsSkippable()
        {
            return false;
        }
    }
}
