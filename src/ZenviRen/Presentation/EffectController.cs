/*
 * Tracks how long a particle effect runs and reports when it finishes. Awake builds a
 * sub-controller over the particle systems under the object unless a PlayableDirector is present,
 * and OnSpeedChanged pushes speed times timeScale into those particles and reads back a duration
 * estimate. Update advances elapsedTime by frame time scaled the same way and, once it reaches
 * that duration, marks the effect complete, invokes OnComplete and optionally destroys the object.
 * OnEnable resets the counters and the callback, so OnComplete has to be assigned after the object
 * is enabled.
 */
using System;
using System.Runtime.CompilerServices;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;
using ZenviRen.CommonTools;
using JetBrains.Annotations;
using Sirenix.OdinInspector;

namespace ZenviRen.Presentation
{
	[DisallowMultipleComponent]
	public partial class EffectController : MonoBehaviour, IHolderable
	{
		[SerializeField] private float speed = 1f;
		[SerializeField] private bool selfDestroyAfterComplete;
		/// <summary>
		/// Multiplies speed; the product scales both the particle simulation and the elapsed
		/// counter, keeping the two in step.
		/// </summary>
		private float timeScale = 1f;
		/// <summary>
		/// Stays 0 when there is no sub-controller, so Update completes the effect on its first
		/// frame.
		/// </summary>
		private float duration;
		private float elapsedTime;
		private bool completed;
		private Action onComplete;
		private ParticlesSubController subController;

		#region Properties

		public float Speed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => speed;

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				speed = value;
				OnSpeedChanged();
			}
		}

		public bool SelfDestroyAfterComplete
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => selfDestroyAfterComplete;

			[MethodImpl(MethodImplOptions.NoInlining)]
			set => selfDestroyAfterComplete = value;
		}

		public float Duration
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => duration;
		}

		public Action OnComplete
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => onComplete;

			[MethodImpl(MethodImplOptions.NoInlining)]
			set => onComplete = value;
		}

		#endregion

		#region Unity Events

		[MethodImpl(MethodImplOptions.NoInlining)]
		[UnityHandler]
		void OnEnable()
		{
			completed = false;
			timeScale = 1f;
			elapsedTime = 0f;
			// Clearing the callback keeps handlers from a previous activation from firing again.
			OnComplete = null;

			// Awake has already run at this point, so the duration is recomputed with the reset
			// timeScale.
			OnSpeedChanged();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[UnityHandler]
		void OnDespawn()
		{
			Holder.Remove(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[UnityHandler]
		void Awake()
		{
			if (gameObject.GetComponent<PlayableDirector>() != null)
			{
			}
			else
			{
				subController = new ParticlesSubController(gameObject);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[UnityHandler]
		void Start()
		{
			OnSpeedChanged();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[UnityHandler]
		void Update()
		{
			if (completed)
			{
				return;
			}

			// The counter runs in particle time. Example: with a duration of 3, speed 2 and
			// timeScale 1, it reaches the duration after 1.5 seconds of real time.
			elapsedTime += Time.deltaTime * (speed * timeScale);

			if (elapsedTime >= duration)
			{
				// Setting the flag before the callback makes the callback fire once; Update
				// returns early until OnEnable resets the flag.
				completed = true;
				OnComplete?.Invoke();

				if (selfDestroyAfterComplete)
				{
					EffectTool.Destroy(gameObject);
				}
			}
		}
		#endregion

		#region Methods

		/// <param name="seconds">지정된 시간 (초 단위)</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void JumpTime(float seconds)
		{
			// Without a sub-controller there is nothing to simulate, and the counter is left
			// unchanged too.
			if (subController != null)
			{
				// JumpTime advances the counter by the scaled amount, and the particles are
				// simulated by the same scaled amount.
				elapsedTime += seconds * (speed * timeScale);
				subController.OnJumpTime(seconds);
			}
		}

		/// <param name="scale">1f가 기본값</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetTimeScale(float scale)
		{
			timeScale = scale;
			OnSpeedChanged();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsComplete()
		{
			return completed;
		}

		#endregion

		#region Private

		[Button]
		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnSpeedChanged()
		{
			if (subController != null)
			{
				subController.OnChangeSpeed(speed * timeScale);
				// Without a sub-controller, duration keeps its previous value.
				duration = subController.Duration;
			}
		}
		#endregion

		private partial class ParticlesSubController
		{
			private readonly ParticleSystem[] particles;
			public float Duration { get; private set; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			public ParticlesSubController(GameObject owner)
			{
				// Collected once; systems on inactive children are skipped by this call, and
				// systems added later are not picked up.
				particles = owner.GetComponentsInChildren<ParticleSystem>();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void Update(float seconds)
			{
				//Nothing to do. Automatically simulated by unity system.
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void OnJumpTime(float seconds)
			{
				foreach (ParticleSystem particle in particles)
				{
					// Simulate advances by seconds times simulationSpeed, so each system moves
					// by the scaled amount, matching the elapsed counter.
					particle.Simulate(seconds, false, false, true);
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			float GetDurationInChildren()
			{
				float maxPossibleDurationOfParticles = 0f;

				foreach (ParticleSystem particle in particles)
				{
					// Takes the longest main duration plus maximum start delay plus maximum
					// lifetime over all systems; for example, 2 + 0.5 + 1 = 3.5 wins over 3. An
					// empty array gives 0.
					maxPossibleDurationOfParticles = Math.Max(maxPossibleDurationOfParticles,
															  particle.main.duration + particle.GetMaxStartDelay() + particle.GetMaxLifetime() );
				}

				return maxPossibleDurationOfParticles;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void OnChangeSpeed(float speed)
			{
				foreach (ParticleSystem particle in particles)
				{
					ParticleSystem.MainModule psMain = particle.main;

					// Forcing scaled time makes the particles follow Time.timeScale, as
					// Time.deltaTime in Update does.
					psMain.useUnscaledTime = false;
					psMain.simulationSpeed = speed;
				}

				Duration = GetDurationInChildren();
			}
		}
		private partial class TimelineSubController
		{
			private PlayableDirector director;
			private float timeScale = 1f;
			public float Duration { get; private set; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void Update(float seconds)
			{
				// Moves the director manually by scaled time and evaluates it at the new position.
				director.time += seconds * timeScale;
				director.Evaluate();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void OnJumpTime(float seconds)
			{
				// Jumps by the raw seconds, unlike Update, which applies timeScale.
				director.time += seconds;
				director.Evaluate();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void OnChangeSpeed(float speed)
			{
				timeScale = speed;
				// Reads the director's length in seconds; the value is a double and is narrowed to
				// float.
				Duration = (float)director.duration;
			}
		}
	}
}
