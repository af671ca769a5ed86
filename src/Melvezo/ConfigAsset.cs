/*
 * Stores string key/value pairs, each with an Overload flag, in one list kept in key order, and
 * writes them out as a text file. Add and Rename insert through AddSorted, so entries stay ordered
 * as long as the list is only changed through these methods. Lookups match keys with ==, while
 * ordering uses CompareTo. Each method that changes data calls EditorUtilityAccess.SetDirty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

namespace Melvezo
{
	public partial class ConfigAsset : ScriptableObject
	{
		[Serializable]
		public partial class KeyValue
		{
			/// <summary>
			/// The unique identifier within KeyValues; it sets both lookup and ordering.
			/// </summary>
			public string Key;
			public string Value;

			/// <summary>
			/// Kept with the entry and readable through GetOverload, but SaveTo does not write it.
			/// </summary>
			public bool Overload;
		}

		public List<KeyValue> KeyValues = new List<KeyValue>();


		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Add(KeyValue kv)
		{
			EditorUtilityAccess.SetDirty(this);
			// SetDirty is called before the search, so it also runs when the call only replaces an
			// entry.
			var index = KeyValues.FindIndex(e => e.Key == kv.Key);
			if (index != -1)
			{
				// An existing key is replaced by the new object at the same index, so no re-sort
				// is needed; false means "replaced, not added".
				KeyValues[index] = kv;
				return false;
			}
			AddSorted(kv);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Add(string key, string value) { return Add(new KeyValue(key, value)); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Contain(string key)
		{
			return KeyValues.FindIndex(e => e.Key == key) != -1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Rename(string key, string newKey)
		{
			// Fails without changes when the old key is missing or the new key is already taken,
			// so keys stay unique.
			var index = KeyValues.FindIndex(e => e.Key == key);
			if (index == -1)
				return false;
			var newIndex = KeyValues.FindIndex(e => e.Key == newKey);
			if (newIndex != -1)
				return false;
			var old = KeyValues[index];
			old.Key = newKey;
			// The same object is removed and re-inserted, because the new key may belong at a
			// different position.
			KeyValues.RemoveAt(index);
			AddSorted(old);
			EditorUtilityAccess.SetDirty(this);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Get(string key)
		{
			var kv = KeyValues.Find(e => e.Key == key);
			// A missing key gives null, which a stored null Value also gives.
			return kv?.Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Set(string key, string value)
		{
			var kv = KeyValues.Find(e => e.Key == key);
			if (kv == null)
				return false;
			kv.Value = value;
			EditorUtilityAccess.SetDirty(this);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetOverload(string key)
		{
			var kv = KeyValues.Find(e => e.Key == key);
			// A missing key reads as false.
			return kv != null && kv.Overload;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetOverload(string key, bool value)
		{
			var kv = KeyValues.Find(e => e.Key == key);
			if (kv == null)
				return false;
			kv.Overload = value;
			EditorUtilityAccess.SetDirty(this);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Remove(string key)
		{
			int index = KeyValues.FindIndex(e => e.Key == key);	
			if (index != -1)
			{
				KeyValues.RemoveAt(index);
				EditorUtilityAccess.SetDirty(this);
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SaveTo(string path)
		{
			var text = new StringBuilder();
			// The first line is a header built from the asset's name; each entry then becomes one
			// "Key=Value" line, so "a" with "1" is written as a=1.
			text.AppendFormat ("#### Generated from {0} ####", name);
			text.AppendLine();
			int i = 0;
			while(KeyValues.Count > i)
			{
				KeyValue kv = KeyValues[i];
				text.Append(kv.Key);
				
				text.Append('=');
				text.Append(kv.Value);
				text.AppendLine();
				++i;
			}
			
			// Replaces any existing file at path; the method returns true if this call does not
			// throw.
			File.WriteAllText(path,  text.ToString());
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddSorted(KeyValue kv)
		{
			// Inserts before the first key that compares greater, so equal keys go after. With
			// keys [a, c], adding b finds c at 1 and gives [a, b, c]; adding d finds none (-1) and
			// appends.
			var index = KeyValues.FindIndex(e => e.Key.CompareTo(kv.Key) > 0);
			if (index != -1)
				KeyValues.Insert(index, kv);
			else
				KeyValues.Add(kv);
		}
	}
}
