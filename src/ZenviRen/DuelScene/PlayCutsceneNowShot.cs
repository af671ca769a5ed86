using System;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using EvtaRel;
using DG.Tweening;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// timelineに流すだけでなく今すぐ即時演出を再生したい場合のShot
    /// </summary>
    public class PlayCutsceneNowShot : PresentationShotBase
    {
        /// <summary>
        /// Build returns this function's result, so it must be set first.
        /// </summary>
        private Func<float> buildFunc;

        /// <summary>
        /// The cutscene is sent as soon as the shot is built, not when the timeline reaches it.
        /// </summary>
        public PlayCutsceneNowShot(CutsceneType type, string jsonString, string[] parameters)
        {
            buildFunc = () =>
            {
                new PlayCutsceneMessage { Type = type, JsonString = jsonString, Parameters = parameters }.Dispatch();
                return GetCutDuration();
            };
        }

        // 戦闘用に既存のDurationを使用する
        private float GetCutDuration()
        {
            // Reuses the length already built up for this step.
            return duration;
        }
        
        public override float Build()
        {
            return buildFunc.Invoke();
        }
    }
}
