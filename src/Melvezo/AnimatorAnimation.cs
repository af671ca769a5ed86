/*
 * Plays AnimationClips on the attached Animator through a separate PlayableGraph. Each requested
 * clip gets a pooled ClipInfo whose AnimationClipPlayable is wired to one input of a single
 * AnimationMixerPlayable while the clip plays or pauses, and unwired while it waits or stops.
 * Public calls set per-clip states, then move the component between Stopped, Delaying, Playing and
 * Paused, starting or stopping this graph and the Animator's own graph together. Each graph frame
 * a script playable calls PrepareFrame, which counts down delays, reads clip times, recycles
 * finished clips, recomputes mixer weights and then sends completion notices. Awake must run
 * before any other call, because it builds the graph, the mixer and the read-only clip view.
 */
namespace Melvezo
{
	using System.Collections.Generic;
	using System.Linq;

	using UnityEngine;
	using UnityEngine.Animations;
	using UnityEngine.Playables;

	/// ------------------------------------------------------------------------
	/// <summary>
	/// Unity根据Mecanim推出的Animation。
	/// </summary>
	/// -----------------------------------------------------------------------
	[RequireComponent(typeof(Animator))]
	[AddComponentMenu("SUF/AnimatorAnimation")]
	public partial class AnimatorAnimation :
		MonoBehaviour
	{
		/// <summary>
		/// Component-level state. It is either set directly by the TransitTo methods or recomputed
		/// from the clip states by CheckState.
		/// </summary>
		public PlayState State
		{
			get; private set;
		}

		public bool IsStopped => State == PlayState.Stopped;
		public bool IsPlaying => State == PlayState.Playing;
		public bool IsPaused => State == PlayState.Paused;
		public bool IsDelaying => State == PlayState.Delaying;

		/// <summary>
		/// Global speed multiplier. It is applied to every clip playable and divides queue delays.
		/// Awake sets it to 1.0, and nothing here changes it afterwards.
		/// </summary>
		public float PlaySpeed
		{
			get; private set;
		}

		/// <summary>
		/// Read-only view over the live clipInfoes list, created once in Awake, so callers see
		/// clips being added and despawned without being able to modify the list.
		/// </summary>
		public ReadOnlyListCasted<IClipInfo> ClipInfoes
		{
			get; private set;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 播放片段.
		/// 播放任何片段之前会先Stop.
		/// </summary>
		/// -----------------------------------------------------------------------
		public bool PlaySingle(
			AnimationClip clip, bool isLoop = false, float speed = 1.0f, float weight = 1.0f)
		{
			// Stop moves every current ClipInfo back to the pool first, so the new clip is the
			// only one in clipInfoes when Play adds it.
			Stop();
			return Play(clip, isLoop, speed, weight);
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 播放片段.
		/// </summary>
		/// -----------------------------------------------------------------------
		public bool Play(AnimationClip clip, bool isLoop = false, float speed = 1.0f, float weight = 1.0f)
		{
			// Invalid speeds are rejected before a ClipInfo is spawned, so a failed call leaves
			// the clip list and the state unchanged.
			if (!CheckSpeedArg(speed))
				return false;

			// SpawnClip reuses a pooled ClipInfo for the same clip when one exists. SetParam then
			// resets its time, delay, fades and weights, so nothing carries over from its previous
			// use.
			var clipInfo = SpawnClip(clip);
			clipInfo.SetParam(isLoop, speed, weight, 0.0f);

			// Play does not stop clips that are already running, so the new clip is blended with
			// them. TransitToPlaying runs ProcessWeighting right away, so the new clip's mixer
			// weight is set before the next evaluated frame.
			clipInfo.SwitchToPlaying();
			TransitToPlaying();

			return true;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 以叠加层方式播放片段.
		/// </summary>
		/// -----------------------------------------------------------------------
		public bool PlayAdditive(AnimationClip clip, float fadeInRange, float fadeOutRange, float speed = 1.0f, float weight = 1.0f)
		{
			if (!CheckSpeedArg(speed))
				return false;
			// Both fades must fit inside the clip. For example, a length of 1.0 with fadeIn 0.3
			// and fadeOut 0.8 fails, because 1.0 < 1.1.
			if (!CheckFadeInOutRangeArg(fadeInRange, fadeOutRange, clip.length))
				return false;

			DoPlayAdditive(clip, fadeInRange, fadeOutRange, false, speed, weight);

			return true;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 以叠加层方式播放循环片段.
		/// </summary>
		/// -----------------------------------------------------------------------
		public bool PlayAdditiveLoop(AnimationClip clip, float fadeInRange, float speed = 1.0f, float weight = 1.0f)
		{
			if (!CheckSpeedArg(speed))
				return false;
			// A looping clip has no fade-out, so only fadeInRange <= clip.length is required.
			if (!CheckFadeInOutRangeArg(fadeInRange, 0.0f, clip.length))
				return false;

			DoPlayAdditive(clip, fadeInRange, 0.0f, true, speed, weight);

			return true;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 停止所有动画.
		/// </summary>
		/// -----------------------------------------------------------------------
		public void Stop()
		{
			// Returning early keeps Stop from stopping the graphs a second time.
			if (IsStopped)
				return;

			// Each DespawnClip call removes the entry at index 0 from clipInfoes, so the loop
			// always takes the first entry and ends once the list is empty.
			while (0 < clipInfoes.Count)
				DespawnClip(clipInfoes[0]);
			TransitToStopped();
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 暂停动画.
		/// </summary>
		/// -----------------------------------------------------------------------
		public bool Pause()
		{
			// Pause is also allowed from Delaying. Waiting clips become Stopped, which disconnects
			// them but keeps their remaining DelayTime, so Resume can turn them back into
			// Delaying.
			if (IsStopped || IsPaused)
				return false;

			foreach (var item in clipInfoes)
			{
				if (item.IsPlaying)
				{
					item.SwitchToPaused();
					continue;
				}

				if (item.IsDelaying)
				{
					item.SwitchToStopped();

					continue;
				}
			}

			// The graphs keep running while Paused. Paused playables stay connected and hold their
			// pose, and PrepareFrame returns early in this state.
			TransitToPaused();
			return true;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 继续播放动画.
		/// </summary>
		/// -----------------------------------------------------------------------
		public bool Resume()
		{
			// Resume is rejected only when the component is Playing or Stopped, so it works from
			// both Paused and Delaying.
			if (IsPlaying)
				return false;

			if (IsStopped)
				return false;

			foreach (var item in clipInfoes)
			{
				if (item.IsPaused)
				{
					item.SwitchToPlaying();
					continue;
				}

				if (item.IsStopped)
				{
					item.SwitchToDelaying();

					continue;
				}
			}

			// The new state comes from the clips rather than being forced to Playing. For example,
			// if only waiting clips were paused, none is rolling after Resume, and the result is
			// Delaying.
			CheckState();

			return true;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 队列播放片段.
		/// </summary>
		/// -----------------------------------------------------------------------
		public bool Queue(AnimationClip clip, float delay, bool isLoop = false, float speed = 1.0f, float weight = 1.0f)
		{
			// Queue uses the additive path with both fade ranges set to zero, so the queued clip
			// starts at its full weight once its delay runs out.
			if (!CheckSpeedArg(speed))
				return false;
			if (!CheckDelayArg(delay))
				return false;

			DoQueueAdditive(clip, delay, 0.0f, 0.0f, isLoop, speed, weight);

			return true;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 队列以叠加层方式播放片段.
		/// </summary>
		/// -----------------------------------------------------------------------
		public bool QueueAdditive(AnimationClip clip, float delay, float fadeInRange, float fadeOutRange,
			float speed = 1.0f, float weight = 1.0f)
		{
			if (!CheckSpeedArg(speed))
				return false;
			if (!CheckDelayArg(delay))
				return false;
			if (!CheckFadeInOutRangeArg(fadeInRange, fadeOutRange, clip.length))
				return false;

			DoQueueAdditive(clip, delay, fadeInRange, fadeOutRange, false, speed, weight);

			return true;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 队列以叠加层方式播放循环片段.
		/// </summary>
		/// -----------------------------------------------------------------------
		public bool QueueAdditiveLoop(AnimationClip clip, float delay, float fadeInRange, float speed = 1.0f, float weight = 1.0f)
		{
			if (!CheckSpeedArg(speed))
				return false;
			if (!CheckDelayArg(delay))
				return false;
			if (!CheckFadeInOutRangeArg(fadeInRange, 0.0f, clip.length))
				return false;

			DoQueueAdditive(clip, delay, fadeInRange, 0.0f, true, speed, weight);

			return true;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 队列播放片段.
		/// 仅 非循环 动画可使用.
		/// </summary>
		/// -----------------------------------------------------------------------
		public bool QueueAtTail(AnimationClip clip, bool isLoop = false, float speed = 1.0f, float weight = 1.0f)
		{
			// A tail point only exists when no current clip has IsLoop set, so any looping clip
			// makes this call fail with an error.
			if (!CheckSpeedArg(speed) || !CheckIsWillNotLooping())
				return false;

			// With nothing playing there is no tail to wait for, so the clip starts at once.
			if (IsStopped)
				return Play(clip, isLoop, speed, weight);

			// The remaining time is already in elapsed seconds, because GetRemainingTime divides
			// by PlaySpeed. That is why QueueClip is called directly, skipping the PlaySpeed
			// division done in DoQueueAdditive.
			var delay = CalculateRemainingTime();
			QueueClip(clip, delay, isLoop, speed, weight);
			return true;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 队列播放后渐入片段.
		/// 仅 非循环 动画可使用.
		/// </summary>
		/// -----------------------------------------------------------------------
		public bool QueueCrossFaded(AnimationClip clip, float crossFadeRange, float speed = 1.0f)
		{
			if (!CheckSpeedArg(speed) || !CheckIsWillNotLooping())
				return false;

			if (IsStopped)
				return Play(clip, false, speed);

			var delay = CalculateRemainingTime();
			// A crossfade cannot begin before now. For example, with 0.4 s remaining and a
			// requested range of 0.5, the range is cut to 0.4 and the delay becomes 0.
			if (delay < crossFadeRange)
				crossFadeRange = delay;

			// The new clip starts crossFadeRange before the others end. For example, with 2.0 s
			// remaining and a range of 0.5, the delay is 1.5. During the clip's first 0.5 s of
			// time, FindCrossFadingClip picks it, and its weight rises from 0 to 1 while the other
			// clips share the rest.
			var newClipInfo = QueueClip(clip, delay - crossFadeRange, false, speed, 1.0f);
			newClipInfo.SetFadeParam(0.0f, 0.0f, crossFadeRange);

			return true;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 查找指定动画的动画信息.
		/// </summary>
		/// -----------------------------------------------------------------------
		public IClipInfo FindClipInfo(AnimationClip clip)
		{
			// Only live ClipInfos are searched, never pooled ones. The first match for the clip is
			// returned, or null if there is none.
			IClipInfo result = null;

			foreach (var item in clipInfoes)
			{
				if (item.Clip == clip)
				{
					result = item;
					break;
				}
			}

			return result;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 当前是否有无穷循环的动画.
		/// </summary>
		/// -----------------------------------------------------------------------
		public bool IsWillLooping() => clipInfoes.Any(c => c.IsLoop);

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 计算所有动画全部播放完所需的剩余播放时间.
		/// </summary>
		/// -----------------------------------------------------------------------
		public float CalculateRemainingTime()
		{
			// Every clip's remaining time includes its pending delay. With no clips at all, the
			// method returns float.MinValue.
			var longest = float.MinValue;
			float t;

			foreach (var item in clipInfoes)
			{
				t = item.GetRemainingTime();
				if (longest < t)
					longest = t;
			}

			return longest;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 停止所有动画的循环播放.
		/// </summary>
		/// -----------------------------------------------------------------------
		public void StopLooping()
		{
			// With IsLoop cleared, UpdatePlaying completes and despawns each clip once its time
			// reaches Length. It also lets QueueAtTail and QueueCrossFaded pass
			// CheckIsWillNotLooping.
			foreach (var item in clipInfoes)
			{
				item.IsLoop = false;
			}
		}

		/// <summary>
		/// Sets the receiver for completion messages on the component attached to obj. Returns
		/// false if obj has no AnimatorAnimation.
		/// </summary>
		public static bool SetReceiver(GameObject obj, object receiver)
		{
			var aa = obj.GetComponent<AnimatorAnimation>();

			if (aa == null)
				return false;

			aa.MessageReceiver = receiver;
			return true;
		}

		public static bool SetReceiver(Animator animator, object receiver)
		{
			var aa = animator.GetComponent<AnimatorAnimation>();

			if (aa == null)
				return false;

			aa.MessageReceiver = receiver;
			return true;
		}

		//---------- MonoBehavior ----------
		void Awake()
		{
			State = PlayState.Stopped;

			PlaySpeed = 1.0f;

			ClipInfoes = new ReadOnlyListCasted<IClipInfo>(clipInfoes);

			this.animator = GetComponent<Animator>();
			// Stops the Animator's own graph so that it does not drive the Animator. StartGraph
			// and StopGraph then run and stop it together with the private graph.
			var g = this.animator.playableGraph;
			g.Stop();

			// The private graph advances in game time, so it follows Time.timeScale.
			graph = PlayableGraph.Create();
			graph.SetTimeUpdateMode(DirectorUpdateMode.GameTime);

			// The script output has no animation effect. It exists to make the graph evaluate the
			// PlayableBehaviour, whose PrepareFrame calls back into this component once per frame.
			var scriptOutput = ScriptPlayableOutput.Create(graph, "ScriptOutput");

			var behaviour = ScriptPlayable<PlayableBehaviour>.Create(graph);
			behaviour.GetBehaviour().Holder = this;
			scriptOutput.SetSourcePlayable(behaviour);

			// Writes the mixer result to the Animator. The mixer starts with no inputs, and
			// Connect grows it to fit each ClipInfo's input index.
			this.output = AnimationPlayableOutput.Create(graph, "Output", this.animator);

			this.mixer = AnimationMixerPlayable.Create(graph);
			output.SetSourcePlayable(mixer);
		}

		void OnDisable()
		{
			// Disabling the component pauses it, and nothing here resumes it when it is enabled
			// again.
			if (IsPlaying || IsDelaying)
				Pause();
		}

		void OnDestroy()
		{
			Cleanup();
		}

		/// <summary>
		/// Resets the component so a reused object starts empty: all clips go back to the pool and
		/// the receiver is dropped.
		/// </summary>
		void OnDespawn()
		{
			Stop();
			MessageReceiver = null;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 检查播放速度参数合法性.
		/// </summary>
		/// -----------------------------------------------------------------------
		bool CheckSpeedArg(float speed)
		{
			// Zero is rejected as well, because speeds are divisors in GetRemainingTime.
			if (speed <= 0.0f)
			{
				Debug.LogError("AnimatorAnimation.CheckSpeedArg(): speed should be > 0: " + speed);
				return false;
			}

			return true;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 检查程序自然延时参数合法性.
		/// </summary>
		/// -----------------------------------------------------------------------
		bool CheckDelayArg(float delay)
		{
			if (delay < 0.0f)
			{
				Debug.LogError("AnimatorAnimation.CheckDelayArg(): delay should be >= 0: " + delay);
				return false;
			}

			return true;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 检查渐入渐出范围合法性.
		/// </summary>
		/// -----------------------------------------------------------------------
		bool CheckRangeArg(float range)
		{
			if (range < 0.0f)
			{
				Debug.LogError("AnimatorAnimation.CheckRangeArg(): FadeRange should be >= 0: " + range);
				return false;
			}

			return true;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 检查渐入渐出范围合法性.
		/// </summary>
		/// -----------------------------------------------------------------------
		bool CheckFadeInOutRangeArg(float fadeInRange, float fadeOutRange, float length)
		{
			// Only the sum of the two ranges is checked against the clip length; the sign of each
			// range is not checked.
			if (length < fadeInRange + fadeOutRange)
			{
				Debug.LogError("AnimatorAnimation.CheckFadeInOutRangeArg(): Animation Length < FadeInRange + FadeOutRange: "
					+ length + " < " + fadeInRange + " + " + fadeOutRange);
				return false;
			}

			return true;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 检查是否不是一个无穷循环播放传递动作.
		/// </summary>
		/// -----------------------------------------------------------------------
		bool CheckIsWillNotLooping()
		{
			if (IsWillLooping())
			{
				Debug.LogError("AnimatorAnimation.CheckIsWillNotLooping(): Current animation is looping. Can't found tail point.");
				return false;
			}

			return true;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 从动态池或者对象池生成播放片段的信息对象.
		/// </summary>
		/// -----------------------------------------------------------------------
		ClipInfo SpawnClip(AnimationClip clip)
		{
			// Both the pooled and the new path add the ClipInfo to clipInfoes and mark it valid
			// again, so IClipInfo access works until the ClipInfo is despawned.
			ClipInfo newClipInfo = null;

			newClipInfo = RetrieveFromPool(clip);

			if (newClipInfo == null)
			{
				var clipPlayable = AnimationClipPlayable.Create(graph, clip);
				// The new index equals the number of ClipInfos held in both lists. For example, 2
				// live and 1 pooled give index 3, so while both lists keep every created ClipInfo,
				// no two share a mixer input.
				var clipIndex = clipInfoes.Count + clipInfoPool.Count;
				newClipInfo = new ClipInfo(this, clipPlayable, clipIndex);
			}

			if (newClipInfo != null)
			{
				newClipInfo.Validate(true);
				clipInfoes.Add(newClipInfo);
			}

			return newClipInfo;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 从动态池取出播放片段的信息对象.
		/// </summary>
		/// -----------------------------------------------------------------------
		ClipInfo RetrieveFromPool(AnimationClip clip)
		{
			int index;
			ClipInfo clipInfo;

			// Linear search by clip reference. The first pooled ClipInfo built for the same clip
			// is taken out of the pool and reused with its existing playable.
			for (index = 0; index < clipInfoPool.Count; ++index)
			{
				clipInfo = clipInfoPool[index];
				if (clipInfo.Clip == clip)
				{
					clipInfoPool.SwitchingRemoveAt(index);
					return clipInfo;
				}
			}

			return null;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 将播放片段的信息对象返回到动态池. 
		/// </summary>
		/// -----------------------------------------------------------------------
		void DespawnClip(ClipInfo c)
		{
			// Validate(false) also switches the ClipInfo to Stopped, which disconnects it from the
			// mixer, so pooled entries never feed the mixer. Later IClipInfo calls on it only log
			// an error.
			clipInfoes.Remove(c);
			c.Validate(false);
			clipInfoPool.Add(c);
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 将播放片段加入队列，在队列中会自动等待经过指定的delay.
		/// </summary>
		/// -----------------------------------------------------------------------
		ClipInfo QueueClip(AnimationClip clip, float delay, bool isLoop, float speed, float weight)
		{
			// While the component is paused, the queued clip is stored as Stopped, so PrepareFrame
			// does not count down its delay. Resume later turns it into Delaying.
			var clipInfo = SpawnClip(clip);
			clipInfo.SetParam(isLoop, speed, weight, delay);
			if (IsPaused)
				clipInfo.SwitchToStopped();
			else
			{
				clipInfo.SwitchToDelaying();
			}

			return clipInfo;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 实施叠加层方式播放片段.
		/// 不检查参数的合法性.
		/// </summary>
		/// -----------------------------------------------------------------------
		void DoPlayAdditive(AnimationClip clip, float fadeInRange, float fadeOutRange, bool isLoop, float speed, float weight)
		{
			var clipInfo = SpawnClip(clip);
			clipInfo.SetParam(isLoop, speed, weight, 0.0f);
			clipInfo.SetFadeParam(fadeInRange, fadeOutRange, 0.0f);

			clipInfo.SwitchToPlaying();

			TransitToPlaying();
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 实施队列以叠加层方式播放片段.
		/// 不进行参数的合法性检查.
		/// </summary>
		/// -----------------------------------------------------------------------
		void DoQueueAdditive(AnimationClip clip, float delay, float fadeInRange, float fadeOutRange, bool isLoop, float speed, float weight)
		{
			// 因为Process的时间使用流逝的时间而不是动作的时间,应进行修正
			delay /= PlaySpeed;

			// For example, with PlaySpeed 2 a delay of 1.0 becomes 0.5 s of elapsed time. The fade
			// ranges are applied after QueueClip, because SetParam resets them to zero.
			var clipInfo = QueueClip(clip, delay, isLoop, speed, weight);
			clipInfo.SetFadeParam(fadeInRange, fadeOutRange, 0.0f);

			// The graph keeps running during Delaying, so only this state is set here; the clip
			// starts playing on a later frame.
			if (IsStopped)
				TransitToDelaying();
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 清理内存数据.
		/// </summary>
		/// -----------------------------------------------------------------------
		void Cleanup()
		{
			// Stop runs first, so every clip is pooled and both graphs are stopped before the
			// lists are cleared and the graph is destroyed. Destroying the graph also clears the
			// behaviour's Holder.
			Stop();
			clipInfoes.Clear();
			clipInfoPool.Clear();
			graph.Destroy();
			MessageReceiver = null;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 迁移到Playing状态.
		/// </summary>
		/// -----------------------------------------------------------------------
		void TransitToPlaying()
		{
			// Starts the graphs if needed, then reweights, so clips added in this call get their
			// mixer weights before the next frame.
			StartGraph();
			ProcessWeighting();

			State = PlayState.Playing;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 迁移到Paused状态.
		/// </summary>
		/// -----------------------------------------------------------------------
		void TransitToPaused()
		{
			// Paused needs the graphs to keep running so that connected, paused playables keep
			// posing the Animator.
			StartGraph();
			State = PlayState.Paused;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 迁移到Stopped状态.
		/// </summary>
		/// -----------------------------------------------------------------------
		void TransitToStopped()
		{
			// Both the private graph and the Animator's graph are stopped, so the Animator is no
			// longer driven by either.
			StopGraph();
			State = PlayState.Stopped;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 迁移到Delaying状态.
		/// </summary>
		/// -----------------------------------------------------------------------
		void TransitToDelaying()
		{
			// Delaying needs the graph running, because the PrepareFrame callback is what counts
			// delays down.
			StartGraph();
			State = PlayState.Delaying;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 计算当前Animator所应该处于的状态.
		/// </summary>
		/// -----------------------------------------------------------------------
		PlayState DecideAnimatorState()
		{
			// Being rolling means Playing or Paused, and being active means Delaying or Playing.
			// For example, one paused clip plus one waiting clip gives rolling and active, so the
			// result is Playing. Only paused clips give Paused, only waiting or stopped clips give
			// Delaying or Stopped, and no clips at all give Stopped.
			var isRolling = clipInfoes.Any(c => c.IsRolling);
			var isActive = clipInfoes.Any(c => c.IsDelaying || c.IsPlaying);

			if (isRolling)
				return isActive ? PlayState.Playing : PlayState.Paused;

			return isActive ? PlayState.Delaying : PlayState.Stopped;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 检查目前所处的状态是否应该进行迁移.
		/// </summary>
		/// -----------------------------------------------------------------------
		void CheckState()
		{
			// State is assigned before the switch, and each TransitTo method assigns it again. The
			// comparison means graphs are started or stopped only when the state actually changes.
			var lastPlayState = State;
			State = DecideAnimatorState();


			if (lastPlayState == State)
				return;

			switch (State)
			{
				case PlayState.Stopped:
					TransitToStopped();
					break;

				case PlayState.Playing:
					TransitToPlaying();
					break;

				case PlayState.Paused:
					TransitToPaused();
					break;

				case PlayState.Delaying:
					TransitToDelaying();
					break;
			}
		}

		void StartGraph()
		{
			// Both graphs are started together, and only when the private graph is not already
			// playing, so repeated transitions do not call Play again.
			if (graph.IsPlaying())
				return;

			graph.Play();

			var g = animator.playableGraph;
			g.Play();
		}

		void StopGraph()
		{
			// The mirror of StartGraph: both graphs are stopped only if the private graph is
			// running.
			if (!graph.IsPlaying())
				return;

			graph.Stop();

			var g = animator.playableGraph;
			g.Stop();
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 配合PlayableGraph的PrepareFrame事件调用的方法.
		/// </summary>
		/// -----------------------------------------------------------------------
		void PrepareFrame(FrameData frameData)
		{
			// No clip time advances while Stopped or Paused. In Delaying, waiting clips are still
			// counted down.
			if (IsStopped || IsPaused)
				return;

			var stateChanged = false;
			ClipInfo clipInfo;

			// Completed clips are only queued by SignalPlayCompleted here, so clipInfoes is not
			// modified while this loop runs. Removal happens in ProcessDespawning.
			for (int i = 0; i < clipInfoes.Count; ++i)
			{
				clipInfo = clipInfoes[i];

				if (clipInfo.IsDelaying)
				{
					// deltaTime is the graph's game-time step. A return value of true means the
					// clip has just switched from Delaying to Playing.
					stateChanged |= clipInfo.UpdateDelaying(frameData.deltaTime);
					continue;
				}

				if (clipInfo.IsPlaying)
					stateChanged |= clipInfo.UpdatePlaying(frameData.deltaTime);
			}

			// Finished clips are despawned before CheckState, so they no longer count as rolling.
			// Weighting runs after the state change, and notifications go out last, so handlers
			// see the updated clips and state.
			ProcessDespawning();

			if (stateChanged)
				CheckState();
			ProcessWeighting();
			ProcessNotifying();
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 配合PlayableGraph的PrepareFrame事件调用的方法.
		/// 设置并调配权重.
		/// </summary>
		/// -----------------------------------------------------------------------
		void ProcessWeighting()
		{
			// A crossfading clip takes priority. Otherwise, weights are normalized only when
			// UseNormalizedWeight is set, and are left as last assigned when it is not.
			var fadingClip = FindCrossFadingClip();
			if (fadingClip != null)
			{
				AssignCrossFadeWeight(fadingClip);
			}
			else
			{
				// 规范化每个动画的最终权重
				if (UseNormalizedWeight)
					AssignNormalizedWeight();
			}
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 当动画播放完毕时调用.
		/// </summary>
		/// -----------------------------------------------------------------------
		void SignalPlayCompleted(ClipInfo c)
		{
			// Completed loop cycles stay live and are notified only when DispatchCompletedWhenLoop
			// is set. Non-looping clips are both notified and returned to the pool.
			if (c.IsLoop)
			{
				// 如果是无限循环的动作不能回收
				if (DispatchCompletedWhenLoop)
					notifyQueue.Add(c);
			}
			else
			{
				notifyQueue.Add(c);
				despawnQueue.Add(c);
			}
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 配合PlayableGraph的PrepareFrame事件调用的方法.
		/// 回收已经用完的ClipInfo.
		/// </summary>
		/// -----------------------------------------------------------------------
		void ProcessDespawning()
		{
			// Each queued ClipInfo is removed from clipInfoes and pooled, then the queue is
			// emptied so the next frame starts clean.
			foreach (var item in despawnQueue)
			{
				DespawnClip(item);
			}

			despawnQueue.Clear();
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 配合PlayableGraph的PrepareFrame事件调用的方法.
		/// 发送播放完毕通告.
		/// </summary>
		/// -----------------------------------------------------------------------
		void ProcessNotifying()
		{
			// Notifications are sent after despawning, so a notified ClipInfo is already invalid
			// for IClipInfo setters by the time handlers run.
			foreach (var item in notifyQueue)
			{
				NotifyPlayCompleted(item);
			}

			notifyQueue.Clear();
		}

		void NotifyPlayCompleted(ClipInfo c)
		{
			// The message is dispatched unless FilteredOnlyDispatching is set and there is no
			// receiver. The shared static message has its ClipInfo and Filter cleared afterwards,
			// so it holds no reference between frames. OnPlayCompleted is invoked in every case.
			if (!FilteredOnlyDispatching || MessageReceiver != null)
			{
				playCompletedMsg.ClipInfo = c;
				playCompletedMsg.Dispatch(MessageReceiver);
				playCompletedMsg.Filter = null;
				playCompletedMsg.ClipInfo = null;
			}

			OnPlayCompleted?.Invoke(c);
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 取得当前ClipInfo的权重总和（不算已经完成渐出的动画）.
		/// </summary>
		/// -----------------------------------------------------------------------
		float GetActiveWeightSum()
		{
			float total;
			// Only Playing and Paused clips count. A sum within ±0.001 of zero returns 1, so
			// callers can divide by the result. For example, weights 0.5 and 1.5 give 2.0.
			total = clipInfoes.Where(c => c.IsRolling).Sum(c => c.AdjustedWeight);

			if (-0.001f < total && total < 0.001f)
				return 1.0f;
			return total;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 规范化每个动画的最终权重
		/// </summary>
		/// -----------------------------------------------------------------------
		void AssignNormalizedWeight()
		{
			float weightSum = GetActiveWeightSum();
			// For example, adjusted weights 0.5 and 1.5 with a sum of 2.0 give a factor of 0.5, so
			// the mixer receives 0.25 and 0.75, which add up to 1.
			float weightFactor = 1.0f / weightSum;

			foreach (var item in clipInfoes)
			{
				if (!item.IsRolling)
					continue;

				item.SetEffectiveWeight(item.AdjustedWeight * weightFactor);
			}
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// 用于调配渐入渐出动作的权重
		/// </summary>
		/// -----------------------------------------------------------------------
		void AssignCrossFadeWeight(ClipInfo crossFadingClip)
		{
			// The crossfading clip's mixer weight is its crossfade factor, regardless of its own
			// weight, and the other rolling clips share 1 minus that factor in proportion. For
			// example, a factor of 0.4 with one other clip at adjusted weight 1 gives active = 2 -
			// 1 = 1, so the other clip gets 0.6.
			var crossFadeFactor = crossFadingClip.GetCrossFadeFactor();

			var active = GetActiveWeightSum() - crossFadingClip.AdjustedWeight;
			var factor = (1.0f - crossFadeFactor) / active;

			foreach (var item in clipInfoes)
			{
				if (item == crossFadingClip)
				{
					item.SetEffectiveWeight(crossFadeFactor);
					continue;
				}

				if (!item.IsRolling)
					continue;

				item.SetEffectiveWeight(item.AdjustedWeight * factor);
			}
		}

		/// <summary>
		/// Returns the first rolling clip whose time is still inside a positive crossfade window,
		/// so at most one clip crossfades per frame.
		/// </summary>
		ClipInfo FindCrossFadingClip()
		{
			ClipInfo result = null;
			foreach (var item in clipInfoes)
			{
				if (!item.IsRolling)
					continue;
				if (item.CurrentTime <= item.CrossFadeRange && 0.0f < item.CrossFadeRange)
				{
					result = item;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Every component shares the single PlayCompleted instance created here, which
		/// NotifyPlayCompleted fills in and clears on each dispatch.
		/// </summary>
		static AnimatorAnimation()
		{
			playCompletedMsg = new PlayCompleted();
		}



		/// <summary>
		/// Message sent on completion. ClipInfo is the live or just-pooled entry that finished.
		/// </summary>
		public class PlayCompleted :
			MessageBase
		{
			public IClipInfo ClipInfo;
		}

		partial class ClipInfo :
			IClipInfo
		{
			float IClipInfo.Speed
			{
				get => Speed;
				set
				{
					// Any setter on a despawned ClipInfo only logs an error and leaves the values
					// unchanged.
					if (!CheckValid())
						return;
					if (!Holder.CheckSpeedArg(value))
						return;
					Speed = value;

					// Only rolling clips have a connected playable to update. Others pick up the
					// new Speed in SwitchToPlaying or SwitchToPaused.
					if (IsRolling)
						playable.SetSpeed(Speed * Holder.PlaySpeed);
				}
			}

			float IClipInfo.Weight
			{
				get => Weight;
				set
				{
					if (!CheckValid())
						return;
					Weight = value;

					// The new weight takes effect immediately, using the fade factor at the
					// current time, and then the owner rebalances all weights.
					AdjustedWeight = Weight * GetFadeFactor();

					SetEffectiveWeight(AdjustedWeight);
					Holder.ProcessWeighting();
				}
			}

			float IClipInfo.DelayTime
			{
				get => DelayTime;
				set
				{
					if (!CheckValid())
						return;
					if (!Holder.CheckDelayArg(value))
						return;
					// A non-rolling clip only stores the new wait. A rolling clip is sent back to
					// Delaying and disconnected, so it resumes from CurrentTime after that many
					// seconds.
					if (!IsRolling)
					{
						DelayTime = value;
						return;
					}

					DelayTime = value;
					SwitchToDelaying();
					Holder.ProcessWeighting();
				}
			}

			float IClipInfo.FadeInRange
			{
				get => FadeInRange;
				set
				{
					// These range setters only reject negative values; they do not check the range
					// against the clip length.
					if (!CheckValid())
						return;
					if (!Holder.CheckRangeArg(value))
						return;
					FadeInRange = value;
				}
			}

			float IClipInfo.FadeOutRange
			{
				get => FadeOutRange;
				set
				{
					if (!CheckValid())
						return;
					if (!Holder.CheckRangeArg(value))
						return;
					FadeOutRange = value;
				}
			}

			float IClipInfo.CrossFadeRange
			{
				get => CrossFadeRange;
				set
				{
					if (!CheckValid())
						return;
					if (!Holder.CheckRangeArg(value))
						return;
					CrossFadeRange = value;
				}
			}

			float IClipInfo.CurrentTime
			{
				get => CurrentTime;
				set
				{
					if (!CheckValid())
						return;
					// lastTime is moved along with CurrentTime. The playable is set only while
					// rolling; otherwise SwitchToPlaying or SwitchToPaused applies CurrentTime
					// when the clip is reconnected.
					CurrentTime = value;
					lastTime = value;
					if (IsRolling)
						playable.SetTime(value);
				}
			}

			/// <summary>
			/// A playing clip becomes Paused and stays connected. A waiting clip becomes Stopped
			/// and keeps its delay. The owner then recomputes its own state, which may become
			/// Paused or Stopped.
			/// </summary>
			bool IClipInfo.Pause()
			{
				if (!CheckValid())
					return false;
				if (IsPaused || IsStopped)
					return false;

				if (IsPlaying)
					SwitchToPaused();
				else
					SwitchToStopped();

				Holder.CheckState();
				return true;
			}

			/// <summary>
			/// Paused clips become Playing, and Stopped clips become Delaying with their stored
			/// delay. The owner's state is then recomputed.
			/// </summary>
			bool IClipInfo.Resume()
			{
				if (!CheckValid())
					return false;
				if (IsPlaying || IsDelaying)
					return false;

				if (IsPaused)
					SwitchToPlaying();
				else
					SwitchToDelaying();

				Holder.CheckState();
				return true;
			}

			/// <summary>
			/// The ClipInfo is pooled at once, without a completion notice. For example, removing
			/// the last clip makes CheckState reach Stopped and stop both graphs.
			/// </summary>
			bool IClipInfo.Remove()
			{
				if (!CheckValid())
					return false;

				Holder.DespawnClip(this);
				Holder.CheckState();
				return true;
			}

			public AnimatorAnimation Holder
			{
				get; private set;
			}

			/// ------------------------------------------------------------------------
			/// <summary>
			/// 判断动作信息对象是否有效
			/// </summary>
			/// -----------------------------------------------------------------------
			public bool IsValid
			{
				// False while the ClipInfo sits in the pool. CheckValid uses it to block IClipInfo
				// setters and calls.
				get; private set;
			}

			/// ------------------------------------------------------------------------
			/// <summary>
			/// 片段
			/// </summary>
			/// -----------------------------------------------------------------------
			public AnimationClip Clip
			{
				get; private set;
			}

			/// ------------------------------------------------------------------------
			/// <summary>
			/// 实际长度
			/// </summary>
			/// -----------------------------------------------------------------------
			public float Length
			{
				get; private set;
			}

			/// ------------------------------------------------------------------------
			/// <summary>
			/// 是否循环.
			/// </summary>
			/// -----------------------------------------------------------------------
			public bool IsLoop
			{
				// Public setter, used by StopLooping. UpdatePlaying reads it each frame, so the
				// change takes effect at the next frame.
				get; set;
			}

			/// ------------------------------------------------------------------------
			/// <summary>
			/// 速度.
			/// </summary>
			/// -----------------------------------------------------------------------
			public float Speed
			{
				get; private set;
			}

			/// ------------------------------------------------------------------------
			/// <summary>
			/// 权重.
			/// </summary>
			/// -----------------------------------------------------------------------
			public float Weight
			{
				get; private set;
			}

			/// ------------------------------------------------------------------------
			/// <summary>
			/// 用户设置的延时.
			/// </summary>
			/// -----------------------------------------------------------------------
			public float DelayTime
			{
				// Remaining wait in elapsed seconds. UpdateDelaying counts it down, and it is
				// zeroed when the clip starts playing or pausing, so GetRemainingTime does not add
				// a delay that has already passed.
				get; private set;
			}

			/// ------------------------------------------------------------------------
			/// <summary>
			/// 初始--最终权重的渐入的前段区域
			/// </summary>
			/// -----------------------------------------------------------------------
			public float FadeInRange
			{
				get; private set;
			}

			/// ------------------------------------------------------------------------
			/// <summary>
			/// 初始--最终权重的渐入的后段区域
			/// </summary>
			/// -----------------------------------------------------------------------
			public float FadeOutRange
			{
				get; private set;
			}

			/// ------------------------------------------------------------------------
			/// <summary>
			/// 和上一个动作进行渐入渐出的区域.
			/// </summary>
			/// -----------------------------------------------------------------------
			public float CrossFadeRange
			{
				// Length of time from the start of the clip during which FindCrossFadingClip can
				// select it, letting its weight ramp from 0 to 1.
				get; private set;
			}

			/// ------------------------------------------------------------------------
			/// <summary>
			/// 所处的状态
			/// </summary>
			/// -----------------------------------------------------------------------
			public PlayState State
			{
				get; private set;
			}

			/// ------------------------------------------------------------------------
			/// <summary>
			/// 时间位(例如当前第几帧或者第几秒)
			/// </summary>
			/// -----------------------------------------------------------------------
			public float CurrentTime
			{
				get; private set;
			}

			/// ------------------------------------------------------------------------
			/// <summary>
			/// 调整过的权重
			/// </summary>
			/// -----------------------------------------------------------------------
			public float AdjustedWeight
			{
				// Weight multiplied by the fade-in or fade-out factor. It is recomputed on each
				// UpdatePlaying and by the Weight setter.
				get; private set;
			}

			/// ------------------------------------------------------------------------
			/// <summary>
			/// 有效权重
			/// 当上一个Clip的CrossFade权重不为0时,其它Clip的EffectiveWeight会小于Weight
			/// </summary>
			/// -----------------------------------------------------------------------
			public float EffectiveWeight
			{
				// The value last sent to this ClipInfo's mixer input.
				get; private set;
			}

			public bool IsStopped => State == PlayState.Stopped;
			public bool IsPlaying => State == PlayState.Playing;
			public bool IsPaused => State == PlayState.Paused;
			public bool IsDelaying => State == PlayState.Delaying;
			/// <summary>
			/// Rolling states are exactly the ones in which the playable is connected to the mixer.
			/// </summary>
			public bool IsRolling => IsPlaying || IsPaused;

			/// <summary>
			/// Invalidating also stops and disconnects the ClipInfo. Validating changes only the
			/// flag.
			/// </summary>
			public void Validate(bool value)
			{
				IsValid = value;
				if (!IsValid)
					SwitchToStopped();
			}

			/// <summary>
			/// Resets everything, including the fades, so a pooled ClipInfo inherits nothing. The
			/// state is set to Stopped without calling Disconnect, because pooled entries were
			/// already disconnected by Validate(false).
			/// </summary>
			public void SetParam(bool isLoop, float speed, float weight, float delayTime)
			{
				lastTime = 0.0f;
				IsLoop = isLoop;
				CurrentTime = 0.0f;
				Speed = speed;
				Weight = weight;
				DelayTime = delayTime;
				FadeInRange = 0.0f;
				FadeOutRange = 0.0f;
				CrossFadeRange = 0.0f;

				AdjustedWeight = Weight;
				EffectiveWeight = AdjustedWeight;

				State = PlayState.Stopped;
			}

			/// <summary>
			/// Stores the ranges only. AdjustedWeight picks up the fades on the next UpdatePlaying.
			/// </summary>
			public void SetFadeParam(float fadeInRange, float fadeOutRange, float crossFadeRange)
			{
				FadeInRange = fadeInRange;
				FadeOutRange = fadeOutRange;
				CrossFadeRange = crossFadeRange;
			}

			/// <summary>
			/// Connect runs before the time and speed are applied, so the mixer input exists while
			/// the playable resumes from CurrentTime at the combined speed.
			/// </summary>
			public void SwitchToPlaying()
			{
				DelayTime = 0.0f;

				Connect();
				playable.SetTime(CurrentTime);
				playable.SetSpeed(Speed * Holder.PlaySpeed);
				playable.PlayablePlay();

				State = PlayState.Playing;
			}

			public void SwitchToStopped()
			{
				Disconnect();

				State = PlayState.Stopped;
			}

			/// <summary>
			/// Stays connected with its time and speed set, so the paused clip keeps contributing
			/// its pose at CurrentTime.
			/// </summary>
			public void SwitchToPaused()
			{
				Connect();

				DelayTime = 0.0f;

				playable.SetTime(CurrentTime);
				playable.SetSpeed(Speed * Holder.PlaySpeed);
				playable.PlayablePause();

				State = PlayState.Paused;
			}

			/// <summary>
			/// Disconnects but keeps CurrentTime, so a later switch to Playing resumes from the
			/// same point.
			/// </summary>
			public void SwitchToDelaying()
			{
				Disconnect();

				State = PlayState.Delaying;
			}

			/// <summary>
			/// Uses the effective speed PlaySpeed × Speed. For example, with Length 2, CurrentTime
			/// 0.5 and speed 2, the result is 0.75 plus DelayTime.
			/// </summary>
			public float GetRemainingTime()
			{
				float speed, ct;

				speed = Holder.PlaySpeed * Speed;
				if (CurrentTime <= Length)
					return (Length - CurrentTime) / speed + DelayTime;

				// Past Length, whole lengths are subtracted first. For example, CurrentTime 5 with
				// Length 2 leaves 1, giving 1/speed.
				ct = CurrentTime;
				while (Length < ct)
					ct -= Length;
				return (Length - ct) / speed + DelayTime;
			}

			/// <summary>
			/// Only called for a clip chosen by FindCrossFadingClip, so CrossFadeRange is positive
			/// here. For example, time 0.1 with range 0.5 gives 0.2.
			/// </summary>
			public float GetCrossFadeFactor()
			{
				return Mathf.Clamp01(CurrentTime / CrossFadeRange);
			}

			/// <summary>
			/// Any overshoot past zero is not carried into playback; the clip starts at its stored
			/// CurrentTime. Returning true makes PrepareFrame call CheckState.
			/// </summary>
			public bool UpdateDelaying(float delta)
			{
				DelayTime -= delta;
				if (0.0f < DelayTime)
					return false;

				SwitchToPlaying();
				return true;
			}

			public bool UpdatePlaying(float delta)
			{
				lastTime = CurrentTime;

				// Time is read back from the playable, so it already reflects the speed Unity
				// applied to that playable.
				CurrentTime = (float)playable.GetTime();
				AdjustedWeight = Weight * GetFadeFactor();

				if (!IsLoop)
				{
					// A non-looping clip completes on the first frame its time reaches Length,
					// then returns true so the owner recomputes its state after despawning it.
					if (CurrentTime < Length)
						return false;

					Holder.SignalPlayCompleted(this);
					return true;
				}

				// Loop cycles are counted as floor(time / Length). For example, Length 1 with last
				// 0.95 and current 1.02 gives 0 and 1, so a boundary was crossed.
				var last = lastTime / Length;
				var current = CurrentTime / Length;

				if (Mathf.FloorToInt(last) != Mathf.FloorToInt(current))
				{
					// 跨过了边界, 通知 播放完成一次
					if (Clip.isLooping)
					{
						// For a clip asset that loops itself, the overshoot is kept (1.02 becomes
						// 0.02). Otherwise playback restarts at 0. Either way the clip stays live
						// and returns false, since its state did not change.
						lastTime -= Length;
						CurrentTime -= Length;
						playable.SetTime(CurrentTime);
					}
					else
					{
						lastTime = 0f;
						CurrentTime = 0f;
						playable.SetTime(0.0);
					}
					Holder.SignalPlayCompleted(this);
				}

				return false;
			}

			/// <summary>
			/// Stores the weight and pushes it to the mixer input at inputIndex, whether or not the
			/// playable is connected at the moment.
			/// </summary>
			public void SetEffectiveWeight(float w)
			{
				EffectiveWeight = w;
				Holder.mixer.SetInputWeight(inputIndex, EffectiveWeight);
			}

			bool CheckValid()
			{
				if (!IsValid)
				{
					Debug.LogError("ClipInfo.CheckValid(): Accessed invalid object.");
					return false;
				}

				return true;
			}

			/// ------------------------------------------------------------------------
			/// <summary>
			/// 将播放对象连接到混合器中。 
			/// </summary>
			/// -----------------------------------------------------------------------
			void Connect()
			{
				// Grows the mixer until inputIndex fits. For example, a count of 0 with index 3
				// becomes 4. EffectiveWeight is then reapplied to the reconnected input.
				if (isConnected)
					return;

				var mixer = Holder.mixer;
				while (mixer.GetInputCount() <= inputIndex)
					mixer.SetInputCount(inputIndex + 1);

				mixer.ConnectInput(inputIndex, playable, 0);
				mixer.SetInputWeight(inputIndex, EffectiveWeight);
				isConnected = true;
			}

			/// ------------------------------------------------------------------------
			/// <summary>
			/// 将播放对象与混合器断开连接。 
			/// </summary>
			/// -----------------------------------------------------------------------
			void Disconnect()
			{
				// Only the connection is removed. The mixer input slot and its weight stay, so the
				// index can be reconnected later.
				if (!isConnected)
					return;

				var mixer = Holder.mixer;
				var graph = playable.GetGraph();
				graph.Disconnect(mixer, inputIndex);
				isConnected = false;
			}

			/// <summary>
			/// Fade-in is checked first, so it wins where the two ranges overlap. For example,
			/// FadeInRange 0.4 at time 0.1 gives 0.25. With Length 2 and FadeOutRange 0.5, fade-out
			/// starts at 1.5, so time 1.75 gives 0.5.
			/// </summary>
			float GetFadeFactor()
			{
				// 判断初始权重到目标权重的线性渐变区
				if (0.0f < FadeInRange && CurrentTime <= FadeInRange)
					return Mathf.Clamp01(CurrentTime / FadeInRange);

				// 判断目标权重到最终权重的线性渐变区
				if (0.0f < FadeOutRange)
				{
					var fadeOutStart = Length - FadeOutRange;
					if (fadeOutStart <= CurrentTime)
						return 1 - Mathf.Clamp01((CurrentTime - fadeOutStart) / FadeOutRange);
				}

				// 判断是否目标权重
				return 1.0f;
			}
		}

		partial class PlayableBehaviour :
			UnityEngine.Playables.PlayableBehaviour
		{
			/// <summary>
			/// The graph is being destroyed, so the link back to the component is dropped.
			/// </summary>
			public override void OnPlayableDestroy(Playable playable)
			{
				Holder = null;
			}

			public override void PrepareFrame(Playable playable, FrameData info)
			{
				// Forwards every frame's prepare step to the owning component, which drives all of
				// the per-frame clip updates.
				Holder.PrepareFrame(info);
			}
		}
	}
}
