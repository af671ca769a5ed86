/*
 * On a battlefield dialogue, queues a shot that starts the final-blow leader sequence for
 * isMyAttack, then a hold so the cutscene does not move past it; other dialogues get nothing.
 */
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    //* - 피니시 버튼 리더 진입
    //* - 컷신 필드에서만 작동함
    public class FinalBlowLeader : TakeBase
    {
        [JsonProperty] public bool isMyAttack;
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            if (!(dialogue is BattlefieldDialogue))
                return;

            BattlefieldDialogue battlefieldDialogue = dialogue as BattlefieldDialogue;
            controller.AddShot(() => battlefieldDialogue.FinalBlowLeader(isMyAttack));
            controller.AddHold();
        }
    }
}
