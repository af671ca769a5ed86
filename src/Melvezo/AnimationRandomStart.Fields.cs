using UnityEngine;

namespace Melvezo
{
    public partial class AnimationRandomStart
    {
        /// <summary>
        /// Range of the random start time in seconds; both zero means the whole clip.
        /// </summary>
        public float Begin;
        public float End;

        Animation anim;
    }
}
