// Stand-in for UnityEngine.Animations (AnimationClipPlayable, AnimationMixerPlayable, AnimationPlayableOutput): playable kinds that pose an Animator's object from clips.
using UnityEngine.Playables;

namespace UnityEngine.Animations
{
    public struct AnimationClipPlayable : IPlayable
    {
        internal PlayableNode node;
        internal AnimationClipPlayable(PlayableNode node) { this.node = node; }

        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip)
        {
            var n = graph.NewNode(typeof(AnimationClipPlayable), null, 0);
            n.Clip = clip;
            if (clip != null && !clip.isLooping) n.Duration = clip.length;
            return new AnimationClipPlayable(n);
        }

        public AnimationClip GetAnimationClip() => node?.Clip;
        public PlayableHandle GetHandle() => new PlayableHandle(node);

        public static implicit operator Playable(AnimationClipPlayable p) => new Playable(p.node);
        public static explicit operator AnimationClipPlayable(Playable p) => new AnimationClipPlayable(p.node);
    }

    public struct AnimationMixerPlayable : IPlayable
    {
        internal PlayableNode node;
        internal AnimationMixerPlayable(PlayableNode node) { this.node = node; }

        public static AnimationMixerPlayable Null => default;

        public static AnimationMixerPlayable Create(PlayableGraph graph, int inputCount = 0, bool normalizeWeights = false)
        {
            var n = graph.NewNode(typeof(AnimationMixerPlayable), null, inputCount);
            n.NormalizeWeights = normalizeWeights;
            return new AnimationMixerPlayable(n);
        }

        public PlayableHandle GetHandle() => new PlayableHandle(node);

        public static implicit operator Playable(AnimationMixerPlayable p) => new Playable(p.node);
        public static explicit operator AnimationMixerPlayable(Playable p) => new AnimationMixerPlayable(p.node);
    }

    public struct AnimationPlayableOutput : IPlayableOutput
    {
        internal OutputData output;
        internal AnimationPlayableOutput(OutputData output) { this.output = output; }

        public static AnimationPlayableOutput Null => default;

        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target)
        {
            var o = graph.NewOutput(typeof(AnimationPlayableOutput), name);
            o.Target = target;
            return new AnimationPlayableOutput(o);
        }

        public Animator GetTarget() => output?.Target as Animator;
        public void SetTarget(Animator value) { if (output != null) output.Target = value; }
        public PlayableOutputHandle GetHandle() => new PlayableOutputHandle(output);

        public static implicit operator PlayableOutput(AnimationPlayableOutput o) => new PlayableOutput(o.output);
        public static explicit operator AnimationPlayableOutput(PlayableOutput o) => new AnimationPlayableOutput(o.output);
    }
}
