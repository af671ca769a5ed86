/*
 * Carries per-dialogue settings: AdjustTakes reads the dim flags when this is the first take, and
 * CreateShots queues no shot but hands the setting to the dialogue.
 */
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class DialogueSetting : TakeBase
    {
        [JsonProperty]
        public bool UseDimStart;
        [JsonProperty]
        public bool UseDimEnd;
        [JsonProperty]
        public bool FadeOutWhenSkipped;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            dialogue.SetupDialogue(this);
        }
    }
}
