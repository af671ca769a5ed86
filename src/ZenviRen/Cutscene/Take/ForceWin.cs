/*
 * Adds a forced-win step to the cutscene, passing NoRewards, which stays false when the JSON omits
 * it.
 */
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class ForceWin : TakeBase
    {
        [JsonProperty] public bool NoRewards = false;
        
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddForceWin(NoRewards);
        }
    }
}
