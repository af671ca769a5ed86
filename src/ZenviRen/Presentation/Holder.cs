/*
 * Keeps four collections of tweens, particle systems, animators and IHolderable objects, and sends
 * calls on to them. Add and Remove route each value to its matching WeakReferenceHolder, ForEach
 * runs an action over one collection, and Update passes one game delta in seconds to all four.
 * Every public method does nothing until Register sets the shared registered flag, and Unregister
 * clears it again. The static constructor builds each holder with three lambdas: a
 * finished-or-destroyed check, a step that advances an entry by seconds, and a time-scale setter.
 */
using System;
using UnityEngine;
using DG.Tweening;
using IxmeZa;

namespace ZenviRen.Presentation
{
    public static class Holder
    {
        /// <summary>
        /// Each holder is assigned once in the static constructor and handed to Handlers by
        /// Register.
        /// </summary>
        static readonly WeakReferenceHolder<Tween> TWEENS;
        static readonly WeakReferenceHolder<ParticleSystem> PARTICLES;
        static readonly WeakReferenceHolder<Animator> ANIMATORS;
        static readonly WeakReferenceHolder<IHolderable> HOLDERABLES;
        /// <summary>
        /// Gate read by every public method; it stays false from type initialization until Register
        /// runs.
        /// </summary>
        static bool registered = false;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Register()
        {
            Handlers.Add(TWEENS);
            Handlers.Add(PARTICLES);
            Handlers.Add(ANIMATORS);
            Handlers.Add(HOLDERABLES);
            // The flag is set only after all four holders have been added to Handlers.
            registered = true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Unregister()
        {
            // Cleared first, so Add, Remove, ForEach and Update stop touching the holders before
            // they leave Handlers.
            registered = false;
            Handlers.Remove(HOLDERABLES);
            Handlers.Remove(ANIMATORS);
            Handlers.Remove(TWEENS);
            Handlers.Remove(PARTICLES);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Add(Tween value)
        {
            if (registered == false) return;
            TWEENS.Add(value);

            // The kill callback drops the tween from TWEENS as soon as it is killed, so callers
            // need not call Remove.
            value.OnKill(() => TWEENS.Remove(value));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Remove(Tween value)
        {
            if (registered == false) return;
            TWEENS.Remove(value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ForEach(Action<Tween> action)
        {
            if (registered == false) return;
            TWEENS.ForEach(action);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Add(ParticleSystem value)
        {
            if (registered == false) return;
            // GetComponentsInChildren also returns the component on the object itself, and each
            // result is added.
            foreach (var ps in value.GetComponentsInChildren<ParticleSystem>())
            {
                PARTICLES.Add(ps);
            }
            PARTICLES.Add(value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Remove(ParticleSystem value)
        {
            if (registered == false) return;
            // Repeats the hierarchy search from Add, so nested systems are removed along with the
            // root.
            ParticleSystem[] arr = value.GetComponentsInChildren<ParticleSystem>();
            foreach (var ps in arr)
            {
                PARTICLES.Remove(ps);
            }
            PARTICLES.Remove(value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ForEach(Action<ParticleSystem> action)
        {
            if (registered == false) return;
            PARTICLES.ForEach(action);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Add(IHolderable value)
        {
            if (registered == false) return;
            HOLDERABLES.Add(value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Remove(IHolderable value)
        {
            if (registered == false) return;
            // Unlike the other Remove overloads, this one screens out null before HOLDERABLES is
            // reached.
            if (value == null) return;
            HOLDERABLES.Remove(value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ForEach(Action<IHolderable> action)
        {
            if (registered == false) return;
            HOLDERABLES.ForEach(action);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Add(Animator value)
        {
            if (registered == false) return;
            ANIMATORS.Add(value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Remove(Animator value)
        {
            if (registered == false) return;
            ANIMATORS.Remove(value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ForEach(Action<Animator> action)
        {
            if (registered == false) return;
            ANIMATORS.ForEach(action);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Update(float gameDeltaSeconds)
        {
            if (registered == false) return;

            TWEENS.Update(gameDeltaSeconds);
            PARTICLES.Update(gameDeltaSeconds);
            ANIMATORS.Update(gameDeltaSeconds);
            HOLDERABLES.Update(gameDeltaSeconds);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static Holder()
        {
			// Passed as the first argument to the particle and animator holders, while the tween
			// and IHolderable holders get 0.
			var insPerFrame = 10;  
			
			// A tween is done when it is inactive or complete. Advancing calls Goto with
			// Elapsed(false) minus Delay plus the seconds, clamped at 0, and keeps its playing
			// state: Delay 0.5, Elapsed 0.2 and 1 second give Goto(0.7).
			TWEENS = new WeakReferenceHolder<Tween>(0, 
            (tw) => { 	return (tw.IsActive() == false) || (tw.IsComplete());},
            (tw, seconds, currentTimeScale) => { tw.Goto(Mathf.Max(0, -tw.Delay() + tw.Elapsed(false) + seconds) , tw.IsPlaying()); },
            (tw, timeScale) => { tw.timeScale = timeScale; });

			// Done once destroyed or not playing. Advancing runs Simulate on this system alone
			// without restart, with seconds divided by simulationSpeed, so 2 seconds at speed 0.5
			// simulates 4.
			PARTICLES = new WeakReferenceHolder<ParticleSystem>(insPerFrame,
			(ps) => { return ps.IsDestroyed() || ps.isPlaying == false;},
			(ps, seconds, currentTimeScale) => {
                ps.Simulate(seconds / ps.main.simulationSpeed, false, false);
            },
            (ps, timeScale) => { 
				// MainModule is a struct handle, so writing through the local copy still changes
				// the system.
				var main = ps.main;
				main.simulationSpeed = timeScale; });

			// Done once destroyed or with no clip info on layer 0. Advancing divides seconds by
			// the current time scale, so 1 second at scale 0.5 calls Update(2). The scale goes to
			// speed.
			ANIMATORS = new WeakReferenceHolder<Animator>(insPerFrame,
			(ani) => { return ani.IsDestroyed() || ani.GetCurrentAnimatorClipInfoCount(0) == 0;},
			(ani, seconds, currentTimeScale) => { ani.Update(seconds / currentTimeScale); },
			(ani, timeScale) => { ani.speed = timeScale; });

			HOLDERABLES = new WeakReferenceHolder<IHolderable>(0,
			(h) => {
                // Unity objects are checked for destruction first, so IsComplete is never called
                // on a destroyed one.
                if(h is UnityEngine.Object obj)
                {
                    if (obj.IsDestroyed())
                    {
                        return true;
                    }
                    else
                    {
                        return h.IsComplete();
                    }
                    
                }

                return h.IsComplete();
            },
            (h, sec, currentTimeScale) => { h.JumpTime(sec); },
			(h, scale) => { h.SetTimeScale(scale); });

			registered = false;
        }
    }
}
