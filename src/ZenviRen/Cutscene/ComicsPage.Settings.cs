using System;
using System.Collections.Generic;
using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// The settings a comics page is made with and the playback state it keeps.
    /// </summary>
    public partial class ComicsPage
    {
        [SerializeField] private bool useTouchToNext = true;
        [SerializeField] private bool useTouchTracking = true;
        [SerializeField] private bool isStopSkip;
        [SerializeField] private bool isShowUI = true;
        /// <summary>
        /// Legacy pages play their PlayableAnimation children one after another instead of one
        /// timeline.
        /// </summary>
        [SerializeField] private bool isLegacy;
        [SerializeField] private bool forceUsePageTransition;
        [SerializeField] private Transition.EffectType transitionType;

        private readonly List<PlayableAnimation> animations = new List<PlayableAnimation>();
        private int completedAnimCount;
        private PlayableDirectorHelper helper;

        private readonly List<ComicsCut> cuts = new List<ComicsCut>();
        private int currentCutIndex;
        private bool zoomMode;

        private Action onComplete;
        private Action onCutShowed;
    }
}
