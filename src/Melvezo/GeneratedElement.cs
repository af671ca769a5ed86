/*
 * Wraps a Dictionary, a List or a non-generic IList behind both the generic and non-generic
 * collection interfaces, and provides Table, a two-level dictionary addressed by a pair of keys.
 * In each wrapper, any member that would change the collection throws NotSupportedException. Each
 * wrapper keeps the reference passed to its constructor and forwards lookups, counts, copying and
 * enumeration to it, so later changes made through that collection show through the wrapper.
 * ReadOnlyListCasted also converts each element to T with an as-cast on the way out. Table creates
 * its inner dictionaries on first Add and resolves every lookup through the outer dictionary
 * before the inner one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    /// <summary>
    /// Implements IDictionary&lt;TKey, TValue&gt; and non-generic IDictionary over one Dictionary.
    /// Members with the same name are told apart by parameter type (TKey or pair versus object) or
    /// by explicit implementation, as with the GetEnumerator, Keys and Values pairs.
    /// </summary>
    public class ReadOnlyDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IDictionary
    {
        /// <summary>
        /// Holds the caller's dictionary itself, not a copy. Null is not rejected here, so a null
        /// argument first shows up as a NullReferenceException on the first forwarded call.
        /// </summary>
        private Dictionary<TKey, TValue> dict;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ReadOnlyDictionary(Dictionary<TKey, TValue> dict_)
        {
            this.dict = dict_;
        }

        // 캐스팅 필요할 때의 IEnumerator<KeyValuePair<TKey, TValue>>, IEnumerable은 포인터형을 바꾸어 줄 수 없으므로 명시적 처리.
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() { return (IEnumerator<KeyValuePair<TKey, TValue>>)this.dict.GetEnumerator(); }

        /// <summary>
        /// Every mutator in this class throws NotSupportedException without touching dict. That
        /// covers both Add overloads, Clear, all Remove overloads and both indexer setters.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Add(KeyValuePair<TKey, TValue> pair) { throw new NotSupportedException("ReadOnlyDictionary"); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Clear() { throw new NotSupportedException("ReadOnlyDictionary"); }
        /// <summary>
        /// Dictionary implements ICollection&lt;KeyValuePair&gt;.Contains only explicitly, so this
        /// call binds to the LINQ Contains extension. A pair matches only when both its key and its
        /// value are equal.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Contains(KeyValuePair<TKey, TValue> pair) { return this.dict.Contains(pair); }
        /// <summary>
        /// The cast is needed because Dictionary implements this CopyTo explicitly. The array must
        /// have room for Count items starting at arrayIndex.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) { ((ICollection<KeyValuePair<TKey, TValue>>)this.dict).CopyTo(array, arrayIndex); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Remove(KeyValuePair<TKey, TValue> pair) { throw new NotSupportedException("ReadOnlyDictionary"); }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Add(TKey key, TValue value) { throw new NotSupportedException("ReadOnlyDictionar"); }
[MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool ContainsKey(TKey key) { return this.dict.ContainsKey(key); }
[MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Remove(TKey key) { throw new NotSupportedException("ReadOnlyDictionary"); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool TryGetValue(TKey key, out TValue value) { return this.dict.TryGetValue(key, out value); }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        IEnumerator IEnumerable.GetEnumerator() { return ((IEnumerable)this.dict).GetEnumerator(); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CopyTo(Array array, int index) { ((ICollection)this.dict).CopyTo(array, index); }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Add(object key, object value) { throw new NotSupportedException("ReadOnlyDictionary"); }
        /// <summary>
        /// This non-generic Contains tests keys only, unlike the KeyValuePair overload, which also
        /// compares values.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Contains(object key) { return ((IDictionary)this.dict).Contains(key); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        IDictionaryEnumerator IDictionary.GetEnumerator() { return ((IDictionary)this.dict).GetEnumerator(); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Remove(object key) { throw new NotSupportedException("ReadOnlyDictionary"); }

        public int Count { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return this.dict.Count; } }
        /// <summary>
        /// Always true, even though dict itself stays writable to whoever else holds it.
        /// </summary>
        public bool IsReadOnly { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return true; } }
        /// <summary>
        /// The getter throws KeyNotFoundException for a missing key; TryGetValue avoids the
        /// exception.
        /// </summary>
        public TValue this[TKey key]
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]get
            {
                return this.dict[key];
            }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]set { throw new NotSupportedException("ReadOnlyDictionary"); }
        }
        /// <summary>
        /// Returns the dictionary's live key collection, so it reflects later changes to dict. That
        /// collection itself rejects Add and Remove.
        /// </summary>
        public ICollection<TKey> Keys { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return ((IDictionary<TKey, TValue>)this.dict).Keys; } }
        public ICollection<TValue> Values { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return ((IDictionary<TKey, TValue>)this.dict).Values; } }

        public bool IsSynchronized { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return ((ICollection)this.dict).IsSynchronized; } }
        public object SyncRoot { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return ((ICollection)this.dict).SyncRoot; } }
        /// <summary>
        /// A constant true rather than forwarded. For dict itself this would report false.
        /// </summary>
        public bool IsFixedSize { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return true; } }
        ICollection IDictionary.Keys { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return ((IDictionary)this.dict).Keys; } }
        ICollection IDictionary.Values { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return ((IDictionary)this.dict).Values; } }
        /// <summary>
        /// The non-generic getter returns null for a missing key instead of throwing, following
        /// Dictionary's IDictionary indexer.
        /// </summary>
        public object this[object key] { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return ((IDictionary)this.dict)[key]; } [MethodImpl(MethodImplOptions.AggressiveInlining)]set { throw new NotSupportedException("ReadOnlyDictionary"); } }
    }

    /// <summary>
    /// Follows the same pattern as ReadOnlyDictionary for a List&lt;T&gt;. Reads go to raw, and
    /// every member that would add, insert, remove, clear or assign throws NotSupportedException.
    /// </summary>
    public class ReadOnlyList<T> : IList<T>, IList
    {
        /// <summary>
        /// readonly fixes only the reference. The list's contents can still change through any
        /// other holder of the same List.
        /// </summary>
        private readonly List<T> raw;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ReadOnlyList(List<T> raw_) { this.raw = raw_; }

        /// <summary>
        /// Casting List&lt;T&gt;'s struct enumerator to the interface boxes it. The list's version
        /// check still applies, so changing raw during enumeration makes MoveNext throw
        /// InvalidOperationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IEnumerator<T> GetEnumerator() { return (IEnumerator<T>)this.raw.GetEnumerator(); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return (System.Collections.IEnumerator)this.raw.GetEnumerator(); }

        public int Count { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return this.raw.Count; } }
        bool System.Collections.ICollection.IsSynchronized { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return ((System.Collections.ICollection)this.raw).IsSynchronized; } }
        object System.Collections.ICollection.SyncRoot { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return ((System.Collections.ICollection)this.raw).SyncRoot; } }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void System.Collections.ICollection.CopyTo(Array array, int index) { ((System.Collections.ICollection)this.raw).CopyTo(array, index); }

        /// <summary>
        /// Both IsReadOnly properties report true, while raw remains writable through its owner.
        /// </summary>
        bool ICollection<T>.IsReadOnly { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return true; } }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Add(T item) { throw new NotSupportedException("ReadOnlyList"); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Clear() { throw new NotSupportedException("ReadOnlyList"); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Contains(T item) { return this.raw.Contains(item); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CopyTo(T[] array, int arrayIndex) { this.raw.CopyTo(array, arrayIndex); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Remove(T item) { throw new NotSupportedException("ReadOnlyList"); }

        bool System.Collections.IList.IsReadOnly { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return true; } }
        /// <summary>
        /// Unlike ReadOnlyDictionary, IsFixedSize is forwarded here, so for a List&lt;T&gt; it
        /// reports false even though Add and Insert throw.
        /// </summary>
        public bool IsFixedSize { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return ((System.Collections.IList)this.raw).IsFixedSize; } }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        int System.Collections.IList.Add(object value) { throw new NotSupportedException("ReadOnlyList"); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        bool System.Collections.IList.Contains(object value) { return ((System.Collections.IList)this.raw).Contains(value); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        int System.Collections.IList.IndexOf(object value) { return ((System.Collections.IList)this.raw).IndexOf(value); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void System.Collections.IList.Insert(int index, object value) { throw new NotSupportedException("ReadOnlyList"); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void System.Collections.IList.Remove(object value) { throw new NotSupportedException("ReadOnlyList"); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void RemoveAt(int index) { throw new NotSupportedException("ReadOnlyList"); }
        object System.Collections.IList.this[int index] { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return ((System.Collections.IList)this.raw)[index]; } [MethodImpl(MethodImplOptions.AggressiveInlining)]set { throw new NotSupportedException("ReadOnlyList"); } }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(T item) { return this.raw.IndexOf(item); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Insert(int index, T item) { throw new NotSupportedException("ReadOnlyList"); }
        /// <summary>
        /// An out-of-range index throws ArgumentOutOfRangeException from List&lt;T&gt;; the setter
        /// always throws.
        /// </summary>
        public T this[int index] { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return this.raw[index]; } [MethodImpl(MethodImplOptions.AggressiveInlining)]set { throw new NotSupportedException("ReadOnlyList"); } }
    }

    /// <summary>
    /// Presents a non-generic IList as IList&lt;T&gt;. Reads use an as-cast, which the class
    /// constraint on T allows, so an element that is not a T comes back as null instead of
    /// throwing.
    /// </summary>
    public class ReadOnlyListCasted<T> : IList<T>, IList where T : class
    {
        #region Inner classes
        /// <summary>
        /// Adapts raw's non-generic enumerator to IEnumerator&lt;T&gt; by converting Current on
        /// each access. MoveNext and Reset go straight through to raw.
        /// </summary>
        private struct Enumerator : IEnumerator<T>
        {
            private System.Collections.IEnumerator raw;

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public Enumerator(System.Collections.IEnumerator raw_) { this.raw = raw_; }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public bool MoveNext() { return this.raw.MoveNext(); }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void Reset() { this.raw.Reset(); }
            /// <summary>
            /// Example: over a list holding "a" and 5 with T = string, Current gives "a", then
            /// null.
            /// </summary>
            public T Current { [MethodImpl(MethodImplOptions.AggressiveInlining)] get { return this.raw.Current as T; } }
            object System.Collections.IEnumerator.Current { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return this.Current; } }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void Dispose() { }
        }
        #endregion

        /// <summary>
        /// The interface reference is kept as given. Count, membership and element order all come
        /// from whatever list implementation sits behind it.
        /// </summary>
        private readonly System.Collections.IList raw;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ReadOnlyListCasted(System.Collections.IList raw_) { this.raw = raw_; }

        /// <summary>
        /// Each call wraps a fresh enumerator obtained from raw, so separate enumerations do not
        /// share position.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IEnumerator<T> GetEnumerator() { return new ReadOnlyListCasted<T>.Enumerator(this.raw.GetEnumerator()); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return (System.Collections.IEnumerator)new ReadOnlyListCasted<T>.Enumerator(this.raw.GetEnumerator()); }

        public int Count { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return this.raw.Count; } }
        bool System.Collections.ICollection.IsSynchronized { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return this.raw.IsSynchronized; } }
        object System.Collections.ICollection.SyncRoot { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return this.raw.SyncRoot; } }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void System.Collections.ICollection.CopyTo(Array array, int index) { this.raw.CopyTo(array, index); }

        bool ICollection<T>.IsReadOnly { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return true; } }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Add(T item) { throw new NotSupportedException("ReadOnlyList"); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Clear() { throw new NotSupportedException("ReadOnlyList"); }
        /// <summary>
        /// Contains and IndexOf hand the typed item to the non-generic list, so matching follows
        /// that list's own equality rules.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Contains(T item) { return this.raw.Contains(item); }
        /// <summary>
        /// Goes to raw's ICollection.CopyTo. Unlike the indexer and the enumerator, this path
        /// applies no as-cast, so no null substitution happens here.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CopyTo(T[] array, int arrayIndex) { this.raw.CopyTo(array, arrayIndex); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Remove(T item) { throw new NotSupportedException("ReadOnlyList"); }

        bool System.Collections.IList.IsReadOnly { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return true; } }
        /// <summary>
        /// Forwarded from raw. An array behind raw reports true, a List&lt;T&gt; false, whatever
        /// this wrapper allows.
        /// </summary>
        public bool IsFixedSize { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return this.raw.IsFixedSize; } }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        int System.Collections.IList.Add(object value) { throw new NotSupportedException("ReadOnlyList"); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        bool System.Collections.IList.Contains(object value) { return this.raw.Contains(value); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        int System.Collections.IList.IndexOf(object value) { return this.raw.IndexOf(value); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void System.Collections.IList.Insert(int index, object value) { throw new NotSupportedException("ReadOnlyList"); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void System.Collections.IList.Remove(object value) { throw new NotSupportedException("ReadOnlyList"); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void RemoveAt(int index) { throw new NotSupportedException("ReadOnlyList"); }
        object System.Collections.IList.this[int index] { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return this.raw[index]; } [MethodImpl(MethodImplOptions.AggressiveInlining)]set { throw new NotSupportedException("ReadOnlyList"); } }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(T item) { return this.raw.IndexOf(item); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Insert(int index, T item) { throw new NotSupportedException("ReadOnlyList"); }
        /// <summary>
        /// Uses the same as-cast as the enumerator: an element of another type reads as null, and
        /// an out-of-range index throws from raw.
        /// </summary>
        public T this[int index] { [MethodImpl(MethodImplOptions.AggressiveInlining)]get { return this.raw[index] as T; } [MethodImpl(MethodImplOptions.AggressiveInlining)]set { throw new NotSupportedException("ReadOnlyList"); } }
    }

    /// <summary>
    /// Dictionary 안에 키가 두개.
    /// </summary>
    public class Table<TKey, TValue> : IEnumerable
    {
        /// <summary>
        /// Outer map from key1 to an inner map from key2 to value; both levels share the TKey type.
        /// The field is public and assignable, so code can change entries without going through the
        /// methods below.
        /// </summary>
        public Dictionary<TKey, Dictionary<TKey, TValue>> Raw = new Dictionary<TKey, Dictionary<TKey, TValue>>();

        #region Logic
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Table() { }

        /// <summary>
        /// First looks up key1; if that lookup yields null, a new inner dictionary is stored under
        /// key1. The method then stores value under key2 via AddOrUpdate and returns its result.
        /// Example: on an empty table, Add(a, x, 1) creates Raw[a] and puts x→1 in it, and a later
        /// Add(a, y, 2) reuses Raw[a].
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Add(TKey key1, TKey key2, TValue value)
        {
            var sub = this.Raw.GetOrDefault(key1);
            if (sub == null)
            {
                sub = new Dictionary<TKey, TValue>();
                this.Raw.Add(key1, sub);
            }

            return sub.AddOrUpdate(key2, value);
        }

        /// <summary>
        /// Removes only the key2 entry. An inner dictionary emptied this way stays in Raw under
        /// key1. A missing key1 returns false without creating anything.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Remove(TKey key1, TKey key2)
        {
            var sub = this.Raw.GetOrDefault(key1);
            if (sub == null)
                return false;

            return sub.Remove(key2);
        }

        /// <summary>
        /// Reads only and never creates an inner dictionary, so probing an unknown key1 leaves Raw
        /// unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Contains(TKey key1, TKey key2)
        {
            var sub = this.Raw.GetOrDefault(key1);
            if (sub == null)
                return false;

            return sub.ContainsKey(key2);
        }

        /// <summary>
        /// When key1 is absent, value must be assigned before returning, so it is set to
        /// default(TValue) explicitly next to the false result.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool TryGetValue(TKey key1, TKey key2, out TValue value)
        {
            var sub = this.Raw.GetOrDefault(key1);
            if (sub == null)
            {
                value = default(TValue);
                return false;
            }

            return sub.TryGetValue(key2, out value);
        }

        /// <summary>
        /// Returns default(TValue) for a missing key1. For value types, a stored default therefore
        /// cannot be told apart from an absent entry; TryGetValue or Contains makes that
        /// distinction.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TValue GetOrDefault(TKey key1, TKey key2)
        {
            var sub = this.Raw.GetOrDefault(key1);
            if (sub == null)
                return default(TValue);

            return sub.GetOrDefault(key2);
        }

        /// <summary>
        /// Drops every inner dictionary at once by clearing the outer map.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Clear() { this.Raw.Clear(); }

        /// <summary>
        /// Enumerating a Table always throws NotSupportedException. To walk its entries, iterate
        /// Raw and then each inner dictionary.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        IEnumerator IEnumerable.GetEnumerator()
        {
            throw new NotSupportedException("Table");
        }
        #endregion
    }
}
