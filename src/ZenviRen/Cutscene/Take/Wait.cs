/*
 * Queues one shot that stores Duration as the controller's WaitTakeDuration and raises the
 * playing-shot count until a delayed call lowers it after Duration.
 */
using DG.Tweening;
using IxmeZa;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class Wait : TakeBase
    {
        [JsonProperty] public float Duration;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() =>
            {
                CutsceneController.IncreasePlayingShotCount();
                controller.WaitTakeDuration = Duration;
                var delay = Duration;
                var tween = DOVirtualEx.DelayedCallFix(delay, CutsceneController.DecreasePlayingShotCount);
                controller.AddToTweenKeeper(tween);
            });
        }
    }
}
