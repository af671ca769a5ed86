namespace Melvezo
{
	using System;
	using System.Collections.Generic;

	using UnityEngine;
	using UnityEngine.Animations;
	using UnityEngine.Playables;

	/// <summary>
	/// The state, settings and playable graph of AnimatorAnimation, the clip interface it hands out,
	/// and the data of its clip slots.
	/// </summary>
	public partial class AnimatorAnimation
	{
		public enum PlayState
		{
			Stopped,
			Playing,
			Paused,
			Delaying,
		}

		/// <summary>
		/// A playing (or queued) clip; setters check their arguments and take effect at once.
		/// </summary>
		public interface IClipInfo
		{
			AnimationClip Clip { get; }
			float Length { get; }
			bool IsValid { get; }
			bool IsLoop { get; set; }
			PlayState State { get; }

			float Speed { get; set; }
			float Weight { get; set; }
			float DelayTime { get; set; }
			float FadeInRange { get; set; }
			float FadeOutRange { get; set; }
			float CrossFadeRange { get; set; }
			float CurrentTime { get; set; }

			bool Pause();
			bool Resume();
			bool Remove();
		}

		/// <summary>
		/// Send PlayCompleted only when a receiver is set (OnPlayCompleted is always raised).
		/// </summary>
		public bool FilteredOnlyDispatching;

		/// <summary>
		/// Send PlayCompleted at every turn of a looping clip.
		/// </summary>
		public bool DispatchCompletedWhenLoop;

		/// <summary>
		/// Scale the weights of the rolling clips so that they sum to 1.
		/// </summary>
		public bool UseNormalizedWeight = true;

		public object MessageReceiver;

		public event Action<IClipInfo> OnPlayCompleted;

		static PlayCompleted playCompletedMsg;

		Animator animator;
		PlayableGraph graph;
		AnimationPlayableOutput output;
		AnimationMixerPlayable mixer;

		readonly List<ClipInfo> clipInfoes = new List<ClipInfo>();
		readonly List<ClipInfo> clipInfoPool = new List<ClipInfo>();
		readonly List<ClipInfo> notifyQueue = new List<ClipInfo>();
		readonly List<ClipInfo> despawnQueue = new List<ClipInfo>();

		partial class ClipInfo
		{
			AnimationClipPlayable playable;
			readonly int inputIndex;
			float lastTime;
			bool isConnected;

			/// <summary>
			/// A slot of the holder's mixer (input inputIndex) playing the clip of clipPlayable.
			/// </summary>
			public ClipInfo(AnimatorAnimation holder, AnimationClipPlayable clipPlayable, int index)
			{
				Holder = holder;
				playable = clipPlayable;
				inputIndex = index;
				Clip = clipPlayable.GetAnimationClip();
				Length = Clip != null ? Clip.length : 0.0f;
				State = PlayState.Stopped;
			}
		}

		partial class PlayableBehaviour
		{
			public AnimatorAnimation Holder;
		}
	}
}

namespace Melvezo
{
	using UnityEngine.Playables;

	/// <summary>
	/// Play/pause of a single playable, named apart from AnimatorAnimation's own Pause/Resume.
	/// </summary>
	static class AnimatorAnimationPlayableExtMethod
	{
		public static void PlayablePlay<U>(this U playable) where U : struct, IPlayable
		{
			playable.Play();
		}

		public static void PlayablePause<U>(this U playable) where U : struct, IPlayable
		{
			playable.Pause();
		}
	}
}
