/*
 * Queues a single shot that passes the character map to the dialogue to change its box images; it
 * works with any dialogue type.
 */
using System.Collections.Generic;
using static ZenviRen.Data.DB;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene.Take
{
    public class ChangeImage : TakeBase
    {
        [JsonProperty]
        public Dictionary<string, string> Characters;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() => { dialogue.ChangeBoxImage(Characters); });
        }
    }
}
