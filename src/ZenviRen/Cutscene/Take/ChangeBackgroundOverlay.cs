/*
 * Queues one cutscene shot that fades the dialogue's background overlay to EndAlpha over Duration,
 * starting from StartAlpha only when CustomStart is set.
 */
using Melvezo;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class ChangeBackgroundOverlay : TakeBase
    {
        [JsonProperty] public bool CustomStart;
        [JsonProperty] public float StartAlpha;
        [JsonProperty] public float EndAlpha;
        [JsonProperty] public float Duration;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() =>
            {
                dialogue.ControlBackgroundOverlay(EndAlpha, Duration, CustomStart, StartAlpha);
            }
            ,
            () =>
            {
                // The second delegate jumps the duel scene's overlay straight to EndAlpha with
                // zero duration, and does nothing when no DuelSceneMainModule is found.
                DuelScene.DuelSceneMainModule duelScene = GameSystem.FindModule<DuelScene.DuelSceneMainModule>();
                if (duelScene != null)
                    duelScene.Background.ControlOverlay(EndAlpha, 0f, false, 0f, null);
            });
        }
    }
}
