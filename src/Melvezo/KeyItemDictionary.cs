/*
 * Indexes items by a key that a selector computes from each item, on top of a Dictionary the
 * caller supplies, which stays reachable as Raw. Add, Remove and Contains derive the key from the
 * item through GetKey, so callers never pass keys. Verify checks that every stored entry still
 * sits under the key its value produces. Enumeration yields only the items.
 */
using System;
using System.Collections.Generic;
using MIO = System.Runtime.CompilerServices.MethodImplOptions;
using MI = System.Runtime.CompilerServices.MethodImplAttribute;
using ND = Newtonsoft.Json.NullValueHandling;
using SC = System.Collections;

namespace Melvezo
{
    /// <typeparam name="TKey">Key type</typeparam>
    /// <typeparam name="TItem">Value type</typeparam>
    public class KeyItemDictionary<TKey, TItem> : SC.IEnumerable, IEnumerable<TItem>
	{
		public Dictionary<TKey, TItem>                     Raw;
		Func<TItem, TKey>                                  keySelector;

		/// <summary>
		/// The dictionary is stored by reference, not copied, so changes made through the caller's
		/// reference or through Raw are seen by both.
		/// </summary>
		[MI (MIO.NoInlining)] public KeyItemDictionary    (Dictionary<TKey, TItem> raw, Func<TItem, TKey> keySelector_)
		{
			Raw                                                = raw; 
			keySelector                                        = keySelector_;
		}
		
		[MI (MIO.NoInlining)] public TKey                  GetKey                       (TItem item)
        {
            // A null item maps to default(TKey) without calling the selector.
            if (item == null)                                   return default (TKey);

            return keySelector (item);
		}

		[MI (MIO.NoInlining)] public bool                  Add                          (TItem item)
		{
			if (item == null)                                   return false;

			// TryAdd keeps the first item for a key: adding a second item with the same derived
			// key returns false and leaves the original in place.
			return Raw.TryAdd (GetKey (item), item);
		}
		
		[MI (MIO.NoInlining)] public bool                  Remove                       (TItem item)
		{
			if (item == null)                                   return false;

			TKey key                                           = GetKey (item);
			// A null key would make Dictionary.Remove throw, so it is turned into false here.
			if (key == null)                                    return false;

			// Removes whatever is stored under the key, even when that is a different object from
			// item.
			return Raw.Remove (key);
		}
		
		[MI (MIO.NoInlining)] public bool                  Contains                     (TItem item)
		{
			if (item == null)                                   return false;
			TKey key                                           = GetKey (item);
			if (key == null)                                    return false;

			TItem found                                        = Raw.GetOrDefault (key);
			if (found == null)                                  return false;

			// Identity, not equality: a separate but equal object with the same key yields false.
			return ReferenceEquals (found, item);
		}

		/// <summary>
		/// An empty dictionary passes. It fails on the first null value, or on an entry whose key
		/// no longer equals the selector's result, such as an item whose key data changed after
		/// Add.
		/// </summary>
		[MI (MIO.NoInlining)] public bool                  Verify                       ( )
		{
			foreach (var kv in Raw)
			{
				TKey key                                       = kv.Key;

				if (kv.Value == null)                           return false;

				var mgk                                        = GetKey (kv.Value);
				if (key.Equals (mgk) == false)                  return false;
			}

            return true;
        }

		/// <summary>
		/// Enumerates Raw.Values, so the order is the dictionary's and keys are not exposed.
		/// </summary>
		[MI (MIO.NoInlining)] public IEnumerator<TItem>        GetEnumerator ( )        { return Raw.Values.GetEnumerator ( ); }
		[MI (MIO.NoInlining)] SC.IEnumerator
		SC.IEnumerable.                                       GetEnumerator            ( ) { return              GetEnumerator ( ); }
	}
}
