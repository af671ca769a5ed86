/*
 * Queues a single shot that hands the character map and effect name to the dialogue, which swaps
 * the characters in its boxes; it works with any dialogue type.
 */
using System.Collections.Generic;
using static ZenviRen.Data.DB;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene.Take
{
    public class ChangeCharacter : TakeBase
    {
        [JsonProperty]
        public Dictionary<string, string> Characters;
        [JsonProperty]
        public string EffectName;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() => { dialogue.ChangeBoxCharacter(Characters, EffectName); });
        }
    }
}
