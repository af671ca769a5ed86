/*
 * Turns an attack entry into two queued shots on a worldmap dialogue: the first fires a projectile
 * from one character to another, and the next plays the hit on the target.
 */
using static ZenviRen.Data.DB;
using DG.Tweening;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Cutscene.Take
{
    public class Attack : TakeBase
    {
        [JsonProperty]
        public string From;
        [JsonProperty]
        public string To;
        [JsonProperty]
        public string ProjectilePath;
        [JsonProperty]
        public string HitEffectPath;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            // Any other dialogue type adds no shots, so the take is skipped.
            if (!(dialogue is WorldmapDialogue worldmapDialogue))
                return;

            controller.AddShot(() =>
            {
                worldmapDialogue.FireProjectile(From, To, ProjectilePath, HitEffectPath);
            });
            controller.AddShot(() =>
            {
                worldmapDialogue.HitCharacter(To);
            });
        }
    }
}
