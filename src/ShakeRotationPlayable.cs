/*
 * Timeline clip asset holding rotation-shake settings: per-axis strength, vibrato, randomness and
 * fade-out. When the graph is built, it passes the owner and itself to its behaviour, then creates
 * a script playable from that behaviour.
 */
using UnityEngine;
using UnityEngine.Playables;
using ZenviRen.Timeline;


public class ShakeRotationPlayable : GeneratedAnimationPlayable
{
    public ShakeRotationBehaviour   Behaviour = new ShakeRotationBehaviour();
    public Vector3                  Strength;
    public int                      Vibrato;
    public float                    Randomness;        
    public bool                     IsFadeOut;


    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        ScriptPlayable<ShakeRotationBehaviour> playable;

        // Initialize is called on the behaviour before Create, so the playable is made from a
        // behaviour that already has the owner and this asset.
        Behaviour.Initialize(owner, this);
        playable = ScriptPlayable<ShakeRotationBehaviour>.Create(graph, Behaviour);

        return playable;
    }
}
