/*
 * On each enable, when the clip plays automatically, sets its state to a random time between Begin
 * and End.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    [AddComponentMenu("SUF/AnimationRandomStart")]
    [RequireComponent(typeof(Animation))]
    public partial class AnimationRandomStart : MonoBehaviour
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Awake()
        {
            anim = GetComponent<Animation>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnEnable()
        {
            if (anim.playAutomatically)
            {
                var clip = anim.clip;

                // Both zero means the whole clip. End is then capped at the clip length and
                // written back. Example: for a 2 s clip with End 5, End becomes 2.
                if (Begin == 0 && End == 0)
                    End = clip.length;

                End = Mathf.Min(End, clip.length);
                Begin = Number.Clamp(0, Begin, End);

                var state = anim[clip.name];
                if (state == null)
                {
                    Debug.LogWarning("AnimationRandomStart.OnEnable(): Can't find the state for clip: " + clip.name);
                    return;
                }

                state.time = Random.Range(Begin, End);
            }
        }
    }
}
