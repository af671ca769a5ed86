using System.Runtime.CompilerServices;

namespace Melvezo
{
    //! re-store TlsChache Class to improve speed
    public class TlsCached<T> where T : class, new()
    {
        TlsSlot<T> slot;                // TLS data
        /// <summary>
        /// An ordinary field shared by every thread using this instance. It matches the current
        /// thread only while one thread reads it, so Flush before switching threads.
        /// </summary>
        T cachedValue;                  // Precache value.

        //! The constructor
        /*!
         \param slot A object for TLS data
         */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TlsCached(TlsSlot<T> slot_)       { slot = slot_; }

        //! Gets current thread's value
        /*!
         \return Value of current thread
         */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T Get()
        {
            var v = cachedValue;
            // A null slot value is never cached, so Get keeps consulting the slot until a non-null
            // value is set.
            if (v == null)
                cachedValue = v = slot.Get();  // Bypass cache when cache miss
            return v;
        }
        //! Sets current thread's value. If this is the first time, allocate internal storage to hold the value.
        /*!
         \param v The value
         */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(T v)
        {
            cachedValue = v;
            slot.Set(v);
        }
        //! Gets value of current thread or create a new one if not.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetOrNew()
        {
            // Allocates only when both the cache and the slot hold null.
            if (Get() == null) Set(new T());
        }
        //! Flush the cache. The value stored in TLS still alive, cause GC free time for a while.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Flush()
        {
            cachedValue = null;
        }

        //! The type casting operator makes compiler unwrap this value implicitly.        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator T(TlsCached<T> tls) => tls.Get();
    }
}
