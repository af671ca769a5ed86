/*
 * Queues one shot that shakes all boxes, for worldmap dialogues only; other dialogues get no shot.
 */
using static ZenviRen.Data.DB;

namespace ZenviRen.Cutscene.Take
{
    public class Shake : TakeBase
    {
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            if (dialogue is WorldmapDialogue worldmapDialogue)
            {
                controller.AddShot(worldmapDialogue.ShakeBoxAll);
            }
        }
    }
}
