/*
 * A take that only calls the controller's AddHold, adding a hold step at its position in the take
 * sequence.
 */
namespace ZenviRen.Cutscene.Take
{
    public class Hold : TakeBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Hold()
        { }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddHold();
        }
    }
}
