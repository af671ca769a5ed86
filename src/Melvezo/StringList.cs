/*
 * A list of strings that can be sorted and deduplicated. Both operations first remove entries the
 * IsNullOrEmpty predicate rejects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
	public class StringList : ScriptableObject
	{
		public List<string> Strings = new List<string>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Sort()
		{
			RemoveEmptyEntry();
			Strings.Sort();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Unique()
		{ 
			RemoveEmptyEntry();
			// Keeps the first occurrence of each string in order and assigns a new list.
			Strings = Strings.Distinct().ToList();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveEmptyEntry()
		{
			Strings.RemoveAll(StringExtMethod.IsNullOrEmpty);
			EditorUtilityAccess.SetDirty(this);
		}
	}
}
