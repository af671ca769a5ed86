/*
 * Base behaviour for one-shot generated animations. Initialize stores the bound target and the
 * clip asset, subclasses use IsEntered to fire only once, and stopping the graph clears that flag.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace ZenviRen.Timeline
{
    public partial class GeneratedAnimationBehaviour : PlayableBehaviour
    {
        protected GameObject Target;
        protected GeneratedAnimationPlayable PlayableData;
        /// <summary>
        /// Subclasses set this on their first processed frame; Reset clears it, and graph stop
        /// calls Reset.
        /// </summary>
        protected bool IsEntered;

        public virtual void Initialize(GameObject owner, GeneratedAnimationPlayable playable)
        {
            Target = owner;

            PlayableData = playable;
        }

        public virtual void Reset()
        {
            IsEntered = false;
        }

        public override void OnGraphStop(Playable playable)
        {
            base.OnGraphStop(playable);

            Reset();
        }
    }
}
