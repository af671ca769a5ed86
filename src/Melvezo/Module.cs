/*
 * Base types for modules: Module gives empty virtual hooks (OnRegistered, OnUnregistering, Update,
 * FixedUpdate, LastUpdate), so any hook a subclass does not override does nothing. LateModule adds
 * the ILateUpdate members, with an empty LateUpdate and a LateUpdatePriority of 3000 unless a
 * subclass overrides it.
 */
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public class Module : IModule
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void OnRegistered()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void OnUnregistering()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Update()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void FixedUpdate()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void LastUpdate()
        {

        }
    }

    public class LateModule : Module, ILateUpdate
    {
        public virtual int LateUpdatePriority
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 3000; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void LateUpdate()
        {

        }
    }
}
