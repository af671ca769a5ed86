/*
 * Queues one shot that plays the hit reaction on the named target. Only worldmap dialogues get it,
 * and any other dialogue adds no shot.
 */
using static ZenviRen.Data.DB;
using DG.Tweening;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene.Take
{
    public class Hit : TakeBase
    {
        [JsonProperty]
        public string Target;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            if (dialogue is WorldmapDialogue worldmapDialogue)
            {
                controller.AddShot(() => { worldmapDialogue.HitCharacter(Target); });
            }
        }
    }
}
