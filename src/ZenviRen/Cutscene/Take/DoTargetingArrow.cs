/*
 * On a battlefield dialogue, queues a shot that shows a targeting arrow between the elements named
 * by From and To, or hides it, as Do selects.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Cutscene.Take
{
    public class DoTargetingArrow : TakeBase
    {
        [JsonProperty] public string Do;
        [JsonProperty] public string From;
        [JsonProperty] public string To;
        [JsonProperty] public bool overrideSorting = true;
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            // Any other dialogue type gets no shots, so this take adds nothing.
            if (!(dialogue is BattlefieldDialogue))
                return;

            BattlefieldDialogue battlefieldDialogue = dialogue as BattlefieldDialogue;
            // Do must equal "Show" or "Hide" exactly, case included; any other value only logs a
            // warning and queues nothing.
            if (Do == "Show")
            {
                controller.AddShot(() => battlefieldDialogue.ShowTargetingArrow(From, To, overrideSorting));
            }
            else if (Do == "Hide")
            {
                controller.AddShot(battlefieldDialogue.HideTargetingArrow);
            }
            else
            {
                Debug.LogWarning(string.Format("{0}는 잘못된 DoTargetingArrow 동작입니다.", Do));
            }
        }

        public override bool IsSkippable()
        {
            return false;
        }
    }
}
