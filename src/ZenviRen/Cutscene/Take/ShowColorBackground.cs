/*
 * Queues one shot that converts the stored serializable colour to a Unity Color and sets it as the
 * dialogue's background.
 */
using ZenviRen.Data;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Cutscene.Take
{
    public class ShowColorBackground : TakeBase
    {
        [JsonProperty]
        public SerializableColor BackgroundColor;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() => { dialogue.ChangeColorBackground((Color)BackgroundColor); });
        }
    }
}
