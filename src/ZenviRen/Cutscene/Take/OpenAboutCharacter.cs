/*
 * Queues a shot that opens the character info popup for CharacterName with the speech bubble
 * hidden; the second delegate dispatches a close message for that popup instead.
 */
using Melvezo;
using Newtonsoft.Json;
using ZenviRen.UI.Modal;
using UnityEngine.Events;

namespace ZenviRen.Cutscene.Take
{
    public class OpenAboutCharacter : TakeBase
    {
        [JsonProperty] public string CharacterName;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(
                () =>
                {
                    // The playing-shot count goes up before the popup opens and back down through
                    // its close callback, so it stays raised while the popup is open.
                    CutsceneController.IncreasePlayingShotCount();
                    new ModalModule.OpenAboutCharacter()
                    {
                        CardName = CharacterName,
                        OnCloseAction = CutsceneController.DecreasePlayingShotCount,
                        HideSpeechBubble = true,
                        IsRelativeCardPopup = true,
                    }.Dispatch();
                },
                () =>
                {
                    new ModalModule.CloseAboutCharacter().Dispatch();
                });
        }
    }
}
