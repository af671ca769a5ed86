/*
 * Stores values of a struct type T in a HashSet<int>, turning each incoming value into an int with
 * ToInternalKey and each outgoing int back into T with ToExternalKey. Every set operation
 * delegates to the public Raw set. Each has two overloads: one hands over another EnumHashSet's
 * Raw directly, the other converts an arbitrary sequence lazily through Select. The struct
 * Enumerator wraps HashSet's own enumerator, so foreach over the class converts each element as it
 * is read.
 */
using System;
using System.Collections.Generic;
using SC = System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using MI = System.Runtime.CompilerServices.MethodImplAttribute;
using MIO = System.Runtime.CompilerServices.MethodImplOptions;

namespace Melvezo
{
    /// <summary>
    /// The constraint admits any struct; values only reach Raw through the BitConvert helpers at
    /// the bottom of the class.
    /// </summary>
    public class EnumHashSet<T> : IEnumerable<T>, ICollection<T>
        where T : struct
    {
        /// <summary>
        /// Readonly, so the reference never changes after construction, but callers can still add
        /// ints to it directly, and those ints are converted back to T when read.
        /// </summary>
        public readonly HashSet<int> Raw;

        [MI (MIO.NoInlining)] public EnumHashSet   ( ) { Raw = new HashSet<int> ( ); }
        /// <summary>
        /// Duplicates in collection are dropped by Add, and an empty collection gives an empty set.
        /// </summary>
        [MI (MIO.NoInlining)] public EnumHashSet   (IEnumerable<T> collection) : this ( ) { foreach (T item in collection) Add (item); }

        public int                      Count      { [MI (MIO.NoInlining)] get { return Raw.Count; } }

        [MI (MIO.NoInlining)] public bool Add      (T key) { return Raw.Add (ToInternalKey (key)); }
        [MI (MIO.NoInlining)] public void Clear    ( ) { Raw.Clear ( ); }
        [MI (MIO.NoInlining)] public bool Contains (T key) { return Raw.Contains (ToInternalKey (key)); }
        [MI (MIO.NoInlining)] public bool Remove   (T key) { return Raw.Remove (ToInternalKey (key)); }
        /// <summary>
        /// Each stored int is converted back to T before the predicate sees it, so callers test T
        /// values; the result is how many entries were removed.
        /// </summary>
        [MI (MIO.NoInlining)] public int  RemoveWhere (Predicate<T> predicate) { return Raw.RemoveWhere (e => predicate (ToExternalKey (e))); }
        [MI (MIO.NoInlining)] public void TrimExcess ( ) { Raw.TrimExcess ( ); }

        /// <summary>
        /// Passing other.Raw gives HashSet another HashSet&lt;int&gt; to work with instead of a
        /// projected sequence.
        /// </summary>
        [MI (MIO.NoInlining)] public void IntersectWith (EnumHashSet<T>        other) { Raw.IntersectWith (other.Raw); }
        /// <summary>
        /// Select is lazy, so each element of other is converted only as HashSet enumerates it.
        /// </summary>
        [MI (MIO.NoInlining)] public void IntersectWith (IEnumerable<T>        other) { Raw.IntersectWith (other.Select (ToInternalKey)); }
        [MI (MIO.NoInlining)] public void ExceptWith    (EnumHashSet<T>        other) { Raw.ExceptWith (other.Raw); }
        [MI (MIO.NoInlining)] public void ExceptWith    (IEnumerable<T>        other) { Raw.ExceptWith (other.Select (ToInternalKey)); }

        [MI (MIO.NoInlining)] public bool Overlaps    (EnumHashSet<T>          other) { return Raw.Overlaps (other.Raw); }
        [MI (MIO.NoInlining)] public bool Overlaps    (IEnumerable<T>          other) { return Raw.Overlaps (other.Select (ToInternalKey)); }
        [MI (MIO.NoInlining)] public bool SetEquals   (EnumHashSet<T>          other) { return Raw.SetEquals (other.Raw); }
        [MI (MIO.NoInlining)] public bool SetEquals   (IEnumerable<T>          other) { return Raw.SetEquals (other.Select (ToInternalKey)); }

        [MI (MIO.NoInlining)] public void SymmetricExceptWith (EnumHashSet<T>        other) { Raw.SymmetricExceptWith (other.Raw); }
        [MI (MIO.NoInlining)] public void SymmetricExceptWith (IEnumerable<T>        other) { Raw.SymmetricExceptWith (other.Select (ToInternalKey)); }

        [MI (MIO.NoInlining)] public void UnionWith           (EnumHashSet<T>        other) { Raw.UnionWith (other.Raw); }
        /// <summary>
        /// Example: if Raw holds 1 and 2 and other yields items that convert to 2 and 3, Raw ends
        /// with 1, 2 and 3, and Count is 3.
        /// </summary>
        [MI (MIO.NoInlining)] public void UnionWith           (IEnumerable<T>        other) { Raw.UnionWith (other.Select (ToInternalKey)); }

        [MI (MIO.NoInlining)] public bool IsSubsetOf          (EnumHashSet<T>        other) { return Raw.IsSubsetOf (other.Raw); }
        [MI (MIO.NoInlining)] public bool IsSubsetOf          (IEnumerable<T>        other) { return Raw.IsSubsetOf (other.Select (ToInternalKey)); }
        /// <summary>
        /// The proper variants also require the two sets to differ, so two equal sets give false
        /// here but true from IsSubsetOf.
        /// </summary>
        [MI (MIO.NoInlining)] public bool IsProperSubsetOf    (EnumHashSet<T>        other) { return Raw.IsProperSubsetOf (other.Raw); }
        [MI (MIO.NoInlining)] public bool IsProperSubsetOf    (IEnumerable<T>        other) { return Raw.IsProperSubsetOf (other.Select (ToInternalKey)); }
        [MI (MIO.NoInlining)] public bool IsSupersetOf        (EnumHashSet<T>        other) { return Raw.IsSupersetOf (other.Raw); }
        [MI (MIO.NoInlining)] public bool IsSupersetOf        (IEnumerable<T>        other) { return Raw.IsSupersetOf (other.Select (ToInternalKey)); }
        [MI (MIO.NoInlining)] public bool IsProperSupersetOf  (EnumHashSet<T>        other) { return Raw.IsProperSupersetOf (other.Raw); }
        [MI (MIO.NoInlining)] public bool IsProperSupersetOf  (IEnumerable<T>        other) { return Raw.IsProperSupersetOf (other.Select (ToInternalKey)); }

        /// <summary>
        /// Returns the struct type, so foreach over an EnumHashSet binds to it directly rather than
        /// through the interface.
        /// </summary>
        [MI (MIO.NoInlining)] public Enumerator                                                GetEnumerator ( )        { return new Enumerator (Raw.GetEnumerator ()); }

        public struct Enumerator : SC.IEnumerator, IDisposable, IEnumerator<T>
        {
            /// <summary>
            /// A mutable struct enumerator kept in a field, so MoveNext advances this copy in
            /// place.
            /// </summary>
            private HashSet<int>.Enumerator  enumerator;

            [MI (MIO.NoInlining)] internal Enumerator (HashSet<int>.Enumerator  enumerator_) { enumerator = enumerator_; }

            /// <summary>
            /// The conversion runs on every read, so each access to Current costs one conversion.
            /// </summary>
            public T       Current        { [MI (MIO.NoInlining)] get { return ToExternalKey (enumerator.Current); } }

            [MI (MIO.NoInlining)] public void Dispose  ( ) { enumerator.Dispose ( ); }
            [MI (MIO.NoInlining)] public bool MoveNext ( ) { return enumerator.MoveNext ( ); }

            object SC.IEnumerator.Current                  { [MI (MIO.NoInlining)] get { return ToExternalKey (enumerator.Current); } }
            [MI (MIO.NoInlining)] void SC.IEnumerator.Reset  ( ) { ((SC.IEnumerator) enumerator).Reset ( ); }
        }

        #region interface..

        /// <summary>
        /// HashSet seen as ICollection&lt;int&gt; reports false, so the set is writable through the
        /// interface.
        /// </summary>
        bool ICollection<T>.                               IsReadOnly                   { [MethodImpl (MethodImplOptions.NoInlining)] get { return RawTypedCollection.IsReadOnly; } }

        /// <summary>
        /// The bool from HashSet.Add is dropped because ICollection&lt;T&gt;.Add returns void, so
        /// duplicates are ignored without notice.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)] void   ICollection<T>.Add          (T item) { RawTypedCollection.Add (ToInternalKey (item)); }
        [MethodImpl (MethodImplOptions.NoInlining)] bool   ICollection<T>.Contains     (T item) { return RawTypedCollection.Contains (ToInternalKey (item)); }
        /// <summary>
        /// Writes Count items in Raw's enumeration order, starting at arrayIndex; if the array is
        /// too short, the earlier slots are already filled when indexing fails.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)] void   ICollection<T>.CopyTo       (T[] array, int arrayIndex) { foreach (int item in Raw) array[arrayIndex++] = ToExternalKey (item); }
        [MethodImpl (MethodImplOptions.NoInlining)] bool   ICollection<T>.Remove       (T item) { return RawTypedCollection.Remove (ToInternalKey (item)); }
        [MethodImpl (MethodImplOptions.NoInlining)] IEnumerator<T>
        IEnumerable<T>.                                       GetEnumerator            ( ) { return new Enumerator (Raw.GetEnumerator ()); }
        [MethodImpl (MethodImplOptions.NoInlining)] SC.IEnumerator
        SC.IEnumerable.                                       GetEnumerator            ( ) { return new Enumerator (Raw.GetEnumerator ()); }
        [MI (MIO.NoInlining)] public override bool         Equals                       (object rhs)
		{
			if (rhs == null)                                                                  return false;
			// An exact type match is required, so an instance of a subclass never equals a base
			// instance.
			if (rhs.GetType ()                    != GetType ())                              return false;
			return Equals ((EnumHashSet<T>) rhs);
		}
        /// <summary>
        /// Delegates to Raw.Equals; rhs must be non-null, which the object overload checks before
        /// calling this one.
        /// </summary>
        [MI (MIO.NoInlining)] public bool                  Equals                       (EnumHashSet<T> rhs) { return Raw.Equals (rhs.Raw); }
        /// <summary>
        /// The hash comes from Raw so that it stays consistent with the Equals above.
        /// </summary>
        [MI (MIO.NoInlining)] public override int          GetHashCode                  ( ) { return Raw.GetHashCode ( ); }
        /// <summary>
        /// Gives the type name only, not the contents.
        /// </summary>
        [MI (MIO.NoInlining)] public override string       ToString                     ( ) { return GetType ( ).ToString ( ); }

        #endregion
        
        /// <summary>
        /// The single way into int form; every Add, lookup and set operation goes through it.
        /// </summary>
        [MI (MIO.NoInlining)] static int ToInternalKey     (T item) { return BitConvert.Enum32ToInt (item); }
        [MI (MIO.NoInlining)] static T ToExternalKey       (int item) { return BitConvert.IntToEnum32<T> (item); }

        /// <summary>
        /// A typed view of Raw, used to call the ICollection&lt;int&gt; members from the explicit
        /// interface implementations.
        /// </summary>
        ICollection<int> RawTypedCollection                { [MethodImpl (MethodImplOptions.NoInlining)] get { return Raw; } }
    }
}
