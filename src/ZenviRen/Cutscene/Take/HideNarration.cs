/*
 * Queues a single shot that hides the dialogue's narration when played.
 */
namespace ZenviRen.Cutscene.Take
{
    public class HideNarration : TakeBase
    {
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() =>
            {
                dialogue.HideNarration();
            });
        }
    }
}
