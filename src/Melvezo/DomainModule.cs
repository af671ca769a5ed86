/*
 * DomainModule binds one Domain to the module lifecycle. Once registered, each Update call
 * forwards to the domain's pulser entity when one is set, and unregistering cleans up the domain.
 * The Domain property must be assigned before Update or OnUnregistering run, since both use it
 * without a null check.
 */
namespace Melvezo
{
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    /// <summary>
    /// Basic class for domain module
    /// </summary>
    public class DomainModule<T> : Module where T : Domain
    {
        /// <summary>
        /// Target domain
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private T domain = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DomainModule() {
        }

        public T Domain { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.domain; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.domain = value; } 
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnRegistered() 
        {
            // A missing domain is only logged here; registration still goes ahead.
            if (this.Domain == null) {
                UnityEngine.Debug.LogError("DomainModule.OnRegistered(): No domain setuped: " + typeof(T));
                return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Update()
        {
            var domain = this.Domain;
            // A domain without a pulser makes Update a no-op.
            if (domain.Pulser == null) {
                return;
            }

            domain = this.Domain;
            domain.Pulser.Update();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnUnregistering() 
        {
            var domain = this.Domain;
            // Safe to reach when the domain was never initialized, since Cleanup then returns at
            // once.
            domain.Cleanup();
        }
    }
}
