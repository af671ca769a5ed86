using System;
using EvtaRel;
using DG.Tweening;
using UnityEngine;
using Debug = Melvezo.GameSystem.Debug;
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

        public override float Build()
        {
            return buildFunc.Invoke();
        }
    }
}
