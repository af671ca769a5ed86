/*
 * Shows ribbon text that is translated when the shot runs, using the current user name.
 */
using Melvezo;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class Ribbon : TakeBase
    {
        [JsonProperty]
        public LocalizableText Text;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            if (dialogue is WorldmapDialogue worldmapDialogue)
            {
                controller.AddShot(() =>
                {
                    worldmapDialogue.ShowRibbon(GetTranslatedText(Text.LocalizeKey, controller.GetUserName()));
                });

                // The hold sits between the show and hide shots, so the worldmap ribbon is hidden
                // only after it. The battlefield path queues no hide.
                controller.AddHold();
                controller.AddShot(worldmapDialogue.HideRibbon);
            }
            else
            {
                controller.AddShot(() =>
                {
                    // A non-worldmap dialogue is cast inside the shot, so a wrong type fails only
                    // when the shot plays.
                    var battlefieldDialogue = (BattlefieldDialogue)dialogue;
                    battlefieldDialogue.ShowRibbon(GetTranslatedText(Text.LocalizeKey, controller.GetUserName()));
                });
            }
        }

        public override LocalizableText[] GetLocalizables()
        {
            return new LocalizableText[]{Text};
        }
    }
}
