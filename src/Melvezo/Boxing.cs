using System.Runtime.CompilerServices;
namespace Melvezo
{
    /// <summary>
    ///   Provides astype equivalent wrapper for a struct.
    /// </summary>
    /// <typeparam name="T">Struct to be boxed.</typeparam>
    public class Boxing<T>
    {
        //! The boxed struct will be stored here.
        public T Value;
        //! Prevents default constructor be called without any arguments.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boxing() => Value = default;
        //! Constructs directly holding struct instance by provided param.
        /*!
         \param value A struct instance.
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boxing(T value) => Value = value;
        //! Assigns a struct to this instance.
        /*!
         \param value A struct to be assigned.
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(T value) => Value = value;

        //! A type castor operator provides directly unwrapping actually cocnerned in most of usecases.
        /*!
         Even not having this seemingly critical operator, compiler can implicitly unwrap this box
         when necessary. But keywords 'as' and 'is' have to be used within type inference expressions,
         for example.
         \param box An instance of Boxing<T>.
         \return The boxed struct by its Value variable.
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator T(Boxing<T> box) => box.Value;
    }

} // namespace Melvezo
