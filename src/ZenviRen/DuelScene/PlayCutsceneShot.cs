using System;
using EvtaRel;
using DG.Tweening;
using UnityEngine;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class PlayCutsceneShot : PresentationShotBase
    {
        /// <summary>
        /// Build returns whatever this function returns, so it must be set before Build is called.
        /// </summary>
        private Func<float> buildFunc;

        /// <summary>
        /// Plays the cutscene when the timeline reaches it; the cutscene controller queues it
        /// behind a running one.
        /// </summary>
        public PlayCutsceneShot(CutsceneType type, string dialogueKey, string jsonString, string[] parameters)
        {
            buildFunc = () =>
            {
                messages.Add(duration, new PlayCutsceneMessage { Type = type, DialogueKey = dialogueKey, JsonString = jsonString, Parameters = parameters });
                return duration;
            };
        }

        public override float Build()
        {
            return buildFunc.Invoke();
        }
    }
}
