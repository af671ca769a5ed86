/*
 * Timeline clip asset for a shake with per-axis strength, vibrato, randomness, snapping and
 * fade-out settings. On graph build it first initializes its behaviour with the owner and this
 * asset, then creates a script playable from that initialized behaviour.
 */
using UnityEngine;
using UnityEngine.Playables;


namespace ZenviRen.Timeline
{
    public class ShakeAnimationPlayable : GeneratedAnimationPlayable
    {
        public ShakeAnimationBehaviour  Behaviour = new ShakeAnimationBehaviour();
        public Vector3                  Strength;
        public int                      Vibrato;
        public float                    Randomness;
        public bool                     IsSnapping;
        public bool                     IsFadeOut;


        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            ScriptPlayable<ShakeAnimationBehaviour> playable;

            Behaviour.Initialize(owner, this);
            playable = ScriptPlayable<ShakeAnimationBehaviour>.Create(graph, Behaviour);

            return playable;
        }
    }
}
