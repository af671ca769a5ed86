using Newtonsoft.Json;
using UnityEngine;

//* - 스폿라이트 관련 기능을 수행하는 take 클래스
//* - DoSpotlight : 스포트라이트 기능을 수행하는 take 클래스
namespace ZenviRen.Cutscene.Take
{
    //* - Do에 따라 다른 기능을 수행한다
    //* - Show : Target으로 지정 된 string을 스포트라이트 상황에서 돋보이게 한다.
    //* - Hide : 스포트라이트 효과를 해제한다.
    //* - Hold : Target으로 지정 된 string을 스포트라이트 상황에서 돋보이게 하고 다음 take로 넘어가지 않음.
    public class DoSpotlight : TakeBase
    {
        [JsonProperty] public string Do;
        [JsonProperty] public string Target;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            // Outside a battlefield dialogue no shot is added, so the take is silently skipped.
            if (!(dialogue is BattlefieldDialogue))
                return;

            BattlefieldDialogue battlefieldDialogue = dialogue as BattlefieldDialogue;
            // Do is matched exactly and case-sensitively; any other value only logs a warning and
            // adds no shot.
            if (Do == "Show")
            {
                controller.AddShot(() => battlefieldDialogue.ShowSpotlight(Target));
            }
            else if (Do == "Hide")
            {
                // Passed as a method group, so the dialogue instance is bound now and the shot
                // calls it later.
                controller.AddShot(battlefieldDialogue.HideSpotlight);
            }
            else if(Do == "Hold")
            {
                controller.AddShot(() => battlefieldDialogue.ShowSpotlight(Target));
                // The hold pauses between showing and hiding, so Hold needs no separate Hide take
                // afterwards.
                controller.AddHold();
                controller.AddShot(battlefieldDialogue.HideSpotlight);
            }
            else
            {
                Debug.LogWarning(string.Format("{0}는 잘못된 DoSpotlight 동작입니다.", Do));
            }
        }
    }
}
