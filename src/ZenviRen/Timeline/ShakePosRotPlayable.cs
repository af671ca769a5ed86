/*
 * Timeline clip asset for a combined shake, holding two sets of the same five settings. On graph
 * build it initializes its behaviour with the owner and this asset, then creates a script playable
 * from it.
 */
using UnityEngine;
using UnityEngine.Playables;


namespace ZenviRen.Timeline
{
    public class ShakePosRotPlayable : GeneratedAnimationPlayable
    {
        public ShakePosRotBehaviour     Behaviour = new ShakePosRotBehaviour();
        /// <summary>
        /// The Pos-prefixed fields and the Rot-prefixed fields each hold strength, vibrato,
        /// randomness, snapping and fade-out, so the two parts can be set up independently.
        /// </summary>
        public Vector3                  PosStrength;
        public int                      PosVibrato;
        public float                    PosRandomness;
        public bool                     IsPosSnapping;
        public bool                     IsPosFadeOut;
        public Vector3                  RotStrength;
        public int                      RotVibrato;
        public float                    RotRandomness;
        public bool                     IsRotSnapping;
        public bool                     IsRotFadeOut;


        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            ScriptPlayable<ShakePosRotBehaviour> playable;

            Behaviour.Initialize(owner, this);
            playable = ScriptPlayable<ShakePosRotBehaviour>.Create(graph, Behaviour);

            return playable;
        }
    }
}
