using System.Threading;
using Sirenix.OdinInspector;
using System.Runtime.CompilerServices;
namespace Melvezo
{
    /// <summary>
    ///   A thread-safe boolean.
    /// </summary>
    public class SyncBool
    {
        //! A integer storage holding boolean value such that 1 is true and 0 is false.
        int rawValue;

        /// <param name="value">Initializes with a provided value.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SyncBool(bool value = false) => rawValue = value ? 1 : 0;
        //! Atomically operated setter
        /*!
         \param value A boolean to be assigned.
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(bool value) => Interlocked.Exchange(ref rawValue, value ? 1 : 0);
        //! Atomically operated getter
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Get() => Interlocked.Add(ref rawValue, 0) is 1;
	
        //! The type casting operator makes compiler unwrap this var implicitly.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator bool (SyncBool var) => var.Get();
    }

    /// <summary>
    ///   A thread-safe integer.
    /// </summary>
    public class SyncInt
    {
        //! A integer storage.
        int rawValue;

        /// <param name="value">Initializes with a provided value.</param>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SyncInt(int value = 0) => rawValue = value;
        //! Atomically operated setter
        /*!
         \param value A integer to be assigned.
        */        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(int value) => Interlocked.Exchange(ref rawValue, value);
        //! Atomically operated getter
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Get() => Interlocked.Add(ref rawValue, 0);
        //! Atomically increases this.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Increase() => Interlocked.Increment(ref rawValue);
        //! Atomically decreses this.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Decrese() => Interlocked.Decrement(ref rawValue);
        //! Atomically increases/decreases this as much as provided.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Add(int value) => Interlocked.Add(ref rawValue, value);

        //! The type casting operator makes compiler unwrap this var implicitly.         
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator int(SyncInt var) => var.Get();
    }

    /// <summary>
    ///   A thread-safe long integer.
    /// </summary>
    public class SyncLong
    {
        //! A long integer storage.        
        long rawValue;

        /// <param name="value">Initializes with a provided value.</param>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SyncLong(long value = 0) => rawValue = value;
        //! Atomically operated setter
        /*!
         \param value A integer to be assigned.
        */        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(long value) => Interlocked.Exchange(ref rawValue, value);
        //! Atomically operated getter
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long Get() => Interlocked.Add(ref rawValue, 0);
        //! Atomically increases this.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long Increase() => Interlocked.Increment(ref rawValue);
        //! Atomically decreses this.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long Decrese() => Interlocked.Decrement(ref rawValue);
        //! Atomically increases/decreases this as much as provided.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long Add(int value) => Interlocked.Add(ref rawValue, value);
	
        //! The type casting operator makes compiler unwrap this var implicitly.         
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator long(SyncLong var) => var.Get();
    }
}
