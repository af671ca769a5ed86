using UnityEngine;
using UnityEngine.Playables;
using Melvezo;

namespace ZenviRen.Cutscene
{
    public partial class PlayableAnimation
    {
        [SerializeField] private AnimationClip clip;

        private PlayableGraph playableGraph;
        /// <summary>
        /// 1 plays at game speed; Pause sets 0.
        /// </summary>
        private float timeScale = 1.0f;
        /// <summary>
        /// Counts down the clip length after Play and runs the completion once.
        /// </summary>
        private LingeredUpdate whenComplete;
    }
}
