/*
 * Domain tracks its own setup state and finds its fields and properties marked with
 * DomainSetupAttribute by reflection. A subclass calls BeginInitialize or BeginSetup, which
 * collect those members, choose a pulser entity and register the domain with
 * GameSystem.TypeCatalog. It then calls EndInitialize or EndSetup on success, or RevokeInitialize
 * or RevokeSetup on failure. Cleanup reverses setup: it runs the subclass hook, cleans up each
 * member entity, unregisters from the catalog and clears the flag.
 */
namespace Melvezo
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    /// <summary>
    /// Basic class for domain
    /// Business logic have two kind of layer, 'Domain' and 'Framework'.
    /// Domain is readonly part of game model which is core part of game logic. (It is likely read DB data)
    /// Framework is writable part of game model, which is relevent to user, playing resource. (It is likely readable and dynamic memory)
    /// </summary>
    public abstract class Domain
    {
        /// <summary>
        /// A cached description of one marked field or property, kept so reflection runs once per
        /// domain instance.
        /// </summary>
        private class Member
        {
            public MemberInfo Info;
            public DomainSetupAttribute Attribute;
            public System.Type Type;
            public bool IsPulser;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Member()
            {
            }

            /// <summary>
            /// Reads the member's current value on the target, so callers see whatever entity is
            /// assigned at call time.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public object Get(object target)
            {
                return this.Info.GetValue(target);
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isInitialized = false;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EntityBase pulser = null;

        /// <summary>
        /// Filled once by ParseMembers and never cleared, so later setups reuse the same list.
        /// </summary>
        private List<Member> members = new List<Member>();
 
        /// <summary>
        /// Called on cleanup
        /// </summary>
        protected abstract void OnCleanup();

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Domain()
        {
        }

        public bool IsInitialized { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.isInitialized; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected set { this.isInitialized = value; }
        }

        public EntityBase Pulser {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.pulser; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected set { this.pulser = value; }
        }

        /// <summary>
        /// Cleanup
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Cleanup()
        {
            // Cleanup does nothing on a domain that never finished initializing, so it can be
            // called repeatedly.
            if (!this.IsInitialized) {
                return;
            }

            this.OnCleanup();

            // Runs after OnCleanup, so the subclass hook still sees its member entities before
            // they are cleaned up.
            this.CleanupDomainEntity();

            GameSystem.TypeCatalog.Unregister(this);

            this.IsInitialized = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void BeginInitialize()
        {
            // ParseMembers must run before SetPulser, because SetPulser only scans the members
            // list.
            this.ParseMembers();
            this.SetPulser();
            GameSystem.TypeCatalog.Register(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void EndInitialize()
        {
            this.IsInitialized = true;
        }

        /// <summary>
        /// Runs only the subclass hook; member entities, the catalog registration and IsInitialized
        /// are left as they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void RevokeInitialize()
        {
            this.OnCleanup();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void BeginSetup()
        {
            // Tears down any earlier setup before registering again; on a domain that is not
            // initialized this does nothing.
            this.Cleanup();
            this.ParseMembers();
            this.SetPulser();
            GameSystem.TypeCatalog.Register(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void EndSetup()
        {
            this.IsInitialized = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void RevokeSetup()
        {
            this.OnCleanup();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ParseMembers()
        {
            // A non-empty list means parsing already happened, so the reflection scan runs at most
            // once per instance.
            if (this.members.Count > 0) {
                return;
            }

            var info = this.GetType();
            var members = info.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.GetProperty);
            for (var i = 0; i < members.Length; i++) {
                var member = members[i];
                var memberType = member.GetFieldOrPropertyType();
                // Members whose field-or-property type comes back null are skipped before any
                // attribute check.
                if (memberType == null) {
                    continue;
                }

                var attr = member.GetAttribute<DomainSetupAttribute>();
                if (attr == null) {
                    continue;
                }

                // IsSubclassOf is strict, so a member declared exactly as EntityBase is logged and
                // skipped; only derived entity types are accepted.
                if (!memberType.IsSubclassOf(typeof(EntityBase))) {
                    UnityEngine.Debug.LogError("Domain.ParseMembers(): [DomainSetup] should be used to Entity: " + member.DumpString());
                    continue;
                }

                var localMember = new Member();
                localMember.Info = member;
                localMember.Attribute = attr;
                localMember.Type = memberType;
                // Records whether this member also carries PulserAttribute, for SetPulser to find
                // later.
                localMember.IsPulser = member.HasAttribute<PulserAttribute>();
                this.members.Add(localMember);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CleanupDomainEntity()
        {
            for (var i = 0; i < this.members.Count; i++) {
                // Each member gets its own try block, so an exception from one entity's Cleanup is
                // logged and the remaining entities are still cleaned up.
                try {
                    var member = this.members[i];
                    // Null values, and values that are not EntityBase, end up null here and are
                    // skipped.
                    var obj = member.Get(this) as EntityBase;
                    if (obj == null) {
                        continue;
                    }

                    obj.Cleanup();
                }
                catch (System.Exception e) {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetPulser()
        {
            // The first member marked as pulser, in GetMembers order, wins. If none is marked,
            // Pulser keeps its earlier value.
            for (var i = 0; i < this.members.Count; i++)
            {
                var member = this.members[i];
                if (!member.IsPulser)
                {
                    continue;
                }

                // Captures the member's value at setup time; assigning that field later does not
                // update Pulser.
                this.Pulser = member.Get(this) as EntityBase;
                return;
            }
        }
    }
}
