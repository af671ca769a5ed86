/*
 * Holds a list of Unity objects that can be sorted and deduplicated. Both Sort and Unique first
 * remove null entries, which also drops destroyed objects because Unity overloads ==.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Melvezo
{
	public partial class ObjectList : ScriptableObject
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ObjectList()
		{
			Objects = new List<Object>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Sort()
		{
			RemoveEmptyEntry();
			// Ordering is by type name followed by object name, compared ordinally, so objects are
			// grouped by type.
			Objects.Sort((l, r) => string.Compare(l.GetType().Name + l.name, r.GetType().Name + r.name, StringComparison.Ordinal));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Unique()
		{ 
			RemoveEmptyEntry();
			// Distinct keeps the first occurrence of each entry in order and assigns a new list.
			Objects = Objects.Distinct().ToList();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveEmptyEntry()
		{
			Objects.RemoveAll(e => e == null);
			EditorUtilityAccess.SetDirty(this);
		}
	}
}
